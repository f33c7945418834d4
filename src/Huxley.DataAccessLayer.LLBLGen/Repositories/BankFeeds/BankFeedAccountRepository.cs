/*
 * Reads, queues and removes bank feed account rows through LLBLGen queries, and links them to
 * banks, events and ledger accounts. Read methods open a short-lived HuxleyAdapter on the
 * context's connection and return results once it is disposed. Write methods only queue work on
 * the context's UnitOfWork, so nothing reaches the database until the caller commits that unit of
 * work. The id-list lookups split their input into blocks of the adapter's ParameterBlockSize and
 * run one query per block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Utilities.Collections;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <inheritdoc />
    public partial class BankFeedAccountRepository : IBankFeedAccountRepository
    {
        /// <inheritdoc /> 
        public ISAPIBankFeedAccount GetNewBankFeedAccount()
        {
            // Returns an unsaved entity; it is stored only once passed to AddBankFeedAccount and
            // the unit of work is committed.
            return new BankFeedAccountEntity();
        }

        /// <inheritdoc />  
        public void AssociateBankFeedWithAccount(IAdapterContext context, IEnumerable<IBankFeedAccount> items)
        {
            // Each item is queued rather than saved now; an empty sequence queues nothing.
            foreach (var item in items)
            {
                context.UnitOfWork.AddForSave(item);
            }
        }

        /// <inheritdoc />  
        public IEnumerable<IBankFeedAccount> GetBankFeedAccountWithBank(IAdapterContext context)
        {
            // No filter is applied, so every bank feed account is fetched, each with its related
            // Bank prefetched in the same fetch.
            var query = new QueryFactory().BankFeedAccount.WithPath(BankFeedAccountEntity.PrefetchPathBank);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(query);
            }
        }

        /// <inheritdoc /> 
        public IEnumerable<IBankFeedAccount> GetBankFeedAccountsByAccountIds(IAdapterContext context, int[] accountIds)
        {
            var result = new List<IBankFeedAccount>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // The id array is queried in blocks of this size so that no single statement gets
                // more parameters than the adapter allows.
                var batchSize = adapter.ParameterBlockSize;
                // Each block becomes one IN query, since comparing a field with a collection
                // yields a range predicate; with 2,500 ids and a block size of 1,000 this runs
                // three queries. The results are appended in block order.
                foreach (var subList in accountIds.Split(batchSize))
                {
                    var query =
                        new QueryFactory()
                            .BankFeedAccount.Where(BankFeedAccountFields.AccountId == subList);
                    result.AddRange(adapter.FetchQueryEntity(query));
                }
            }

            return result;
        }

        /// <inheritdoc /> 
        public IEnumerable<ISAPIBankFeedAccount> GetBankFeedAccountsByTranslatorAccountId(IAdapterContext context, string[] translatorAccountIds)
        {
            var result = new List<ISAPIBankFeedAccount>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var batchSize = adapter.ParameterBlockSize;
                // Same blocking as the account-id lookup, matched on the translator account id
                // strings.
                foreach (var subList in translatorAccountIds.Split(batchSize))
                {
                    var query =
                        new QueryFactory()
                            .BankFeedAccount.Where(BankFeedAccountFields.TranslatorAccountId == subList);
                    result.AddRange(adapter.FetchQueryEntity(query));
                }
            }

            return result;
        }

        /// <inheritdoc /> 
        public IEnumerable<ISAPIBankFeedAccount> GetBankFeedAccountsByBankFeedAccountId(IAdapterContext context, int[] bankFeedAccountIds)
        {
            var result = new List<ISAPIBankFeedAccount>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var batchSize = adapter.ParameterBlockSize;
                // Same blocking, matched on the record id of the bank feed account itself.
                foreach (var subList in bankFeedAccountIds.Split(batchSize))
                {
                    var query =
                        new QueryFactory()
                            .BankFeedAccount.Where(BankFeedAccountFields.RecordId == subList);
                    result.AddRange(adapter.FetchQueryEntity(query));
                }
            }

            return result;
        }

        /// <inheritdoc /> 
        public void AddBankFeedAccount(IAdapterContext adapterContext, ISAPIBankFeedAccount bankFeedAccount)
        {
            adapterContext.UnitOfWork.AddForSave(bankFeedAccount);
        }

        /// <inheritdoc />  
        public bool HasBankFeedAccount(IAdapterContext context, int accountId)
        {
            var qf = new QueryFactory();
            // Builds an EXISTS subquery over bank feed accounts for the given ledger account id,
            // so the database answers without loading any rows.
            var exists = AllAnyPredicateProducers.Any(qf.BankFeedAccount.Select(BankFeedAccountFields.RecordId),
                    BankFeedAccountFields.AccountId == accountId);

            var query = qf.Create()
                .Select(exists);
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // A null scalar is read as false.
                return adapter.FetchScalar<bool?>(query) ?? false;
            }
        }

        /// <inheritdoc />  
        public bool HasUnassociatedAccountWithBankFeedTransaction(IAdapterContext context)
        {
            var qf = new QueryFactory();
            // Joins transactions to their event and the event to its bank feed account, then tests
            // whether any such account has no AccountId, which means a transaction sits on a feed
            // account not yet linked to a ledger account.
            var exists = AllAnyPredicateProducers.Any(
                qf.BankFeedTransaction
                    .From(
                        QueryTarget.InnerJoin(BankFeedTransactionEntity.Relations.BankFeedEventEntityUsingBankFeedEventId)
                            .InnerJoin(BankFeedEventEntity.Relations.BankFeedAccountEntityUsingBankFeedAccountId)),
                BankFeedAccountFields.AccountId.IsNull());

            var query = qf.Create()
                .Select(exists);
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchScalar<bool?>(query) ?? false;
            }
        }

        /// <inheritdoc /> 
        public void DeleteBankFeedWithAccount(IAdapterContext context, int[] bankFeedAccountIds)
        {
            // The events that point at these accounts are queued for deletion before the accounts
            // themselves, so no event is left pointing at a removed account.
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedEventEntity), new RelationPredicateBucket(BankFeedEventFields.BankFeedAccountId.In(bankFeedAccountIds)));   
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedAccountEntity), new RelationPredicateBucket(BankFeedAccountFields.RecordId.In(bankFeedAccountIds)));
        }

        /// <inheritdoc /> 
        public Tuple<DateTime?, decimal?> GetLatestClosingBalance(IAdapterContext context, int accountId)
        {
            // Rows without a closing balance date are dropped, and the rest are sorted newest
            // first; for dates of 1 January and 3 March, the 3 March row is taken.
            var query = new QueryFactory().BankFeedAccount
                .Where(BankFeedAccountFields.AccountId == accountId)
                .AndWhere(BankFeedAccountFields.ClosingBalanceDate.IsNotNull())
                .OrderBy(BankFeedAccountFields.ClosingBalanceDate.Descending());

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var latest = adapter.FetchFirst(query);
                // With no dated row for the account, both parts of the tuple are null.
                return latest == null
                    ? Tuple.Create<DateTime?, decimal?>(null, null)
                    : Tuple.Create(latest.ClosingBalanceDate, latest.ClosingBalance);
            }
        }

        /// <inheritdoc /> 
        public void MergeAccountsCreatedOnImportAndOnOnboarding(IAdapterContext context, ISAPIBankFeedAccount bankFeedAccountOnOnboarding, ISAPIBankFeedAccount bankFeedAccountOnImport)
        {
            // Move the bank feed events of the imported account to the onboarding account.
            var bankFeedEvents = new BankFeedEventEntity
            {
                BankFeedAccountId = bankFeedAccountOnOnboarding.Id
            };

            // Only the BankFeedAccountId set on the entity above is written, to every event still
            // on the imported account. With onboarding id 7 and imported id 9, the events of 9
            // move to 7.
            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(BankFeedEventFields.BankFeedAccountId ==
                                           bankFeedAccountOnImport.Id);

            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(bankFeedEvents, bucket);

            // Update the connected account id on the onboarding bank feed account.
            var bankFeedAccount = new BankFeedAccountEntity
            {
                AccountId = bankFeedAccountOnImport.AccountId
            };

            // The onboarding account takes the imported account's AccountId; continuing the
            // example, if account 9 had AccountId 42, account 7 now gets 42.
            var oldModifiedBankFeedAccountBucket = new RelationPredicateBucket();
            oldModifiedBankFeedAccountBucket.PredicateExpression.Add(
                BankFeedAccountFields.RecordId ==
                bankFeedAccountOnOnboarding.Id);

            // All three steps are only queued here: events are moved first so that the imported
            // account row has no events left when it is deleted.
            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(bankFeedAccount, oldModifiedBankFeedAccountBucket);

            // Remove the bank feed account create on import.
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedAccountEntity),
                new RelationPredicateBucket(
                    BankFeedAccountFields.RecordId == bankFeedAccountOnImport.Id));
        }
    }
}
