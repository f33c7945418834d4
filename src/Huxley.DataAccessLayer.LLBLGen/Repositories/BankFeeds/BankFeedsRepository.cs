/*
 * Reads and writes bank feed data through LLBLGen: feed events, their transactions, the links
 * between transactions and journal lines, import records, and the record and category suggestion
 * dismissals attached to transactions. Every write is only queued on the caller's
 * IAdapterContext.UnitOfWork, so nothing reaches the database until the owner of that context
 * commits it. Reads open a short-lived HuxleyAdapter over the context's connection. Reads that
 * take ID or tuple lists split them into blocks sized from the adapter's ParameterBlockSize, run
 * one query per block, and merge the results in memory. Deleting a feed event's transactions also
 * queues deletion of their dismissals first, because that deletion finds its rows by looking up
 * the event's transactions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Utilities.Collections;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Each block-splitting method has one parameter per list item for single IDs, so
    /// ParameterBlockSize is divided by the number of parameters each item needs. The aim is that
    /// one block's IN list stays within that budget.
    /// </summary>
    public class BankFeedsRepository : IBankFeedsRepository
    {
        private const string AliasAccount = "AliasAccount";

        /// <summary>
        /// These factory methods hand out new, unsaved LLBLGen entities typed as the API
        /// interfaces. Callers can fill them in and pass them back to the Add methods below, which
        /// expect the same interfaces.
        /// </summary>
        public ISAPIBankFeedEvent GetNewBankFeedEvent()
        {
            return new BankFeedEventEntity();
        }

        public ISAPIBankFeedTransaction GetNewBankFeedTransaction()
        {
            return new BankFeedTransactionEntity();
        }

        public ISAPIBankFeedJournalLine GetNewBankFeedJournalLine()
        {
            return new BankFeedJournalLineEntity();
        }

        public ISAPIBankFeedImportInformation GetNewBankFeedImportInformation()
        {
            return new BankFeedImportInformationEntity();
        }

        /// <summary>
        /// Only queues the events on the unit of work; the two flags are passed to AddForSave as
        /// given. No adapter is opened, so nothing is fetched or written here.
        /// </summary>
        public void AddBankFeedEventWithTransactions(IAdapterContext context,
            IList<ISAPIBankFeedEvent> bankFeedEvents)
        {
            context.UnitOfWork.AddForSave(bankFeedEvents, false, true);
        }

        /// <summary>
        /// Queues the journal-line links for saving on the unit of work; the write happens when
        /// that unit of work is committed.
        /// </summary>
        public void AddBankFeedJournalLines(IAdapterContext context,
            IList<IBankFeedJournalLine> bankFeedJournalLines)
        {
            context.UnitOfWork.AddForSave(bankFeedJournalLines);
        }

        public void AddBankFeedImportInformation(IAdapterContext context,
            IList<ISAPIBankFeedImportInformation> bankFeedImportInformations)
        {
            context.UnitOfWork.AddForSave(bankFeedImportInformations);
        }

        /// <summary>
        /// Lines are matched on the pair (BankFeedTransactionId, JournalLineId) rather than on a
        /// record ID, and one direct delete is queued per block.
        /// </summary>
        public void DeleteBankFeedJournalLines(IAdapterContext context,
            IList<IBankFeedJournalLine> bankFeedJournalLines)
        {
            // Returns early on an empty list, so no delete with an empty predicate is ever queued.
            if (bankFeedJournalLines.Count < 1)
            {
                return;
            }

            // The adapter here is only used to read ParameterBlockSize; the deletes themselves go
            // to the unit of work.
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // Each line takes two parameters.
                int blockSize = adapter.ParameterBlockSize / 2;
                // With a ParameterBlockSize of 2100, blockSize is 2100 / 2 = 1050 lines per block.
                // An odd budget such as 2099 rounds down to 1049, so a block never goes over it.
                foreach (IEnumerable<IBankFeedJournalLine> currentBlock in bankFeedJournalLines.Split(blockSize))
                {
                    // A fresh bucket per block keeps each queued delete limited to its own block's
                    // predicates, so the parameter count does not grow from one block to the next.
                    var bucket = new RelationPredicateBucket();
                    foreach (IBankFeedJournalLine bankFeedJournalLine in currentBlock)
                    {
                        // Each line adds one AND-ed pair to an OR chain. Lines (1,10) and (2,20)
                        // give (TransactionId=1 AND JournalLineId=10) OR (TransactionId=2 AND
                        // JournalLineId=20).
                        bucket.PredicateExpression.AddWithOr(
                            BankFeedJournalLineFields.BankFeedTransactionId ==
                            bankFeedJournalLine.BankFeedTransactionId &
                            BankFeedJournalLineFields.JournalLineId ==
                            bankFeedJournalLine.JournalLineId);
                    }

                    context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedJournalLineEntity), bucket);
                }
            }
        }

        /// <summary>
        /// Returns every transaction whose Status column holds the Unmatched value, across all
        /// accounts and events, with no paging.
        /// </summary>
        public IEnumerable<ISAPIBankFeedTransaction> GetUnmatchedBankFeedTransactions(IAdapterContext context)
        {
            var query = new QueryFactory().BankFeedTransaction.Where(
                BankFeedTransactionFields.Status == (int)FeedTransactionStatus.Unmatched);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // FetchQueryEntity returns a fetched collection, so returning it from inside the
                // using block leaves the rows usable after the adapter is disposed.
                return adapter.FetchQueryEntity<BankFeedTransactionEntity>(query);
            }
        }

        /// <summary>
        /// Returns the subset of the given translator IDs that already exist on some transaction.
        /// It only projects that one column, so no entities are built.
        /// </summary>
        public string[] GetBankFeedTransactionByTranslatorTransactionIds(IAdapterContext context,
            string[] translatorIds)
        {
            var existingTranslatorIds = new List<string>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (string[] currentBlock in translatorIds.Split(blockSize))
                {
                    // Comparing a field with an array makes LLBLGen emit an IN predicate, so each
                    // block costs one parameter per ID.
                    DynamicQuery query = new QueryFactory().BankFeedTransaction
                        .Where(BankFeedTransactionFields.TranslatorTransactionId == currentBlock)
                        .Select(BankFeedTransactionFields.TranslatorTransactionId);

                    // Each row is an object array, and column 0 is the single selected
                    // TranslatorTransactionId.
                    existingTranslatorIds.AddRange(adapter.FetchQuery(query).Select(row => (string)row[0]));
                }
            }

            // Distinct removes repeats caused by several transactions sharing a translator ID or
            // by duplicate inputs. For inputs ["A","B","C"], where A exists twice and C once, the
            // result is ["A","C"].
            return existingTranslatorIds.Distinct().ToArray();
        }

        /// <summary>
        /// Finds transactions whose (Description, Date, Amount) triple equals any given tuple. When
        /// accountId is set, only transactions on bank feed accounts linked to that account are
        /// kept.
        /// </summary>
        public IEnumerable<IExistingBankFeedTransaction> GetExistingBankFeedTransactions(
            IAdapterContext context,
            Tuple<string, DateTime, decimal>[] transactionDetails,
            int? accountId)
        {
            var resultsBankFeedTransactions = new List<IExistingBankFeedTransaction>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // Each tuple takes three parameters.
                int blockSize = adapter.ParameterBlockSize / 3;
                // blockSize is ParameterBlockSize / 3, because each tuple needs three parameters.
                // A budget of 2100 allows 700 tuples per block.
                foreach (Tuple<string, DateTime, decimal>[] currentBlock in transactionDetails.Split(blockSize))
                {
                    var factory = new QueryFactory();
                    // Include limits the fetched entities to the three compared fields, so other
                    // columns of the returned transactions are left unfetched. The aliases Item1
                    // to Item3 are the Tuple property names, which lines each field up with the
                    // tuple component of the same name.
                    EntityQuery<BankFeedTransactionEntity> query = factory.BankFeedTransaction
                        .Include(BankFeedTransactionFields.Description,
                            BankFeedTransactionFields.Date,
                            BankFeedTransactionFields.Amount)
                        .Where(InPredicateProducers.In(
                            new IEntityField2[]
                            {
                                BankFeedTransactionFields.Description.As("Item1"),
                                BankFeedTransactionFields.Date.As("Item2"),
                                BankFeedTransactionFields.Amount.As("Item3")
                            },
                            currentBlock));

                    // Without an accountId, no join is added and matches come from every account.
                    if (accountId.HasValue)
                    {
                        // The join path is transaction → event → bank feed account, and it is
                        // needed so that BankFeedAccountFields.AccountId can be filtered on. It is
                        // rebuilt per block because the factory is created per block.
                        query = query
                            .From(factory.BankFeedTransaction
                                .InnerJoin(BankFeedTransactionEntity.Relations.BankFeedEventEntityUsingBankFeedEventId)
                                .InnerJoin(BankFeedEventEntity.Relations.BankFeedAccountEntityUsingBankFeedAccountId))
                            .AndWhere(BankFeedAccountFields.AccountId == accountId.Value);
                    }

                    resultsBankFeedTransactions.AddRange(adapter.FetchQueryEntity<BankFeedTransactionEntity>(query));
                }
            }

            return resultsBankFeedTransactions;
        }

        /// <summary>
        /// Fetches full transaction entities by RecordId, one IN query per block, and concatenates
        /// the blocks in fetch order.
        /// </summary>
        public IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactions(IAdapterContext context,
            int[] bankFeedTransactionIds)
        {
            var resultsBankFeedTransactions = new List<ISAPIBankFeedTransaction>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedTransactionIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedTransaction.Where(
                        BankFeedTransactionFields.RecordId == currentBlock);

                    resultsBankFeedTransactions.AddRange(adapter.FetchQueryEntity<BankFeedTransactionEntity>(query));
                }
            }

            return resultsBankFeedTransactions;
        }

        /// <summary>
        /// Works the same way as GetBankFeedTransactions, but Include fetches only the Date field,
        /// so the other fields of the returned entities are not loaded.
        /// </summary>
        public IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactionsOnlyWithDateByJournaline(
            IAdapterContext context,
            int[] bankFeedTransactionIds)
        {
            var resultsBankFeedTransactions = new List<ISAPIBankFeedTransaction>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedTransactionIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedTransaction.Include(BankFeedTransactionFields.Date).
                        Where(
                            BankFeedTransactionFields.RecordId == currentBlock);

                    resultsBankFeedTransactions.AddRange(adapter.FetchQueryEntity<BankFeedTransactionEntity>(query));
                }
            }

            return resultsBankFeedTransactions;
        }

        /// <summary>
        /// Returns a single account's transactions, with each transaction's event and that event's
        /// bank feed account prefetched. The inner joins drop transactions that have no event or
        /// whose event has no account.
        /// </summary>
        public IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactionsInDateRange(
            IAdapterContext context,
            DateTime? startDate,
            DateTime? endDate,
            int accountId)
        {
            var factory = new QueryFactory();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                IEntityQuery<BankFeedTransactionEntity> query =
                    factory.BankFeedTransaction.WithPath(
                            BankFeedTransactionEntity.PrefetchPathBankFeedEvent.WithSubPath(BankFeedEventEntity
                                .PrefetchPathBankFeedAccount))
                        .From(
                            factory.BankFeedTransaction.InnerJoin(BankFeedTransactionEntity.Relations
                                    .BankFeedEventEntityUsingBankFeedEventId)
                                .InnerJoin(BankFeedEventEntity.Relations
                                    .BankFeedAccountEntityUsingBankFeedAccountId))
                        .Where(BankFeedAccountFields.AccountId == accountId);

                // The date range applies only when both ends are given, and is inclusive on both.
                // If only one end is given, no date filter is added at all, not a one-sided one.
                if (startDate.HasValue && endDate.HasValue)
                {
                    query = query.Where(BankFeedTransactionFields.Date >= startDate.Value &
                                        BankFeedTransactionFields.Date <= endDate.Value);
                }

                return adapter.FetchQueryEntity<BankFeedTransactionEntity>(query);
            }
        }

        /// <summary>
        /// Queues one direct update per chunk, setting Status on every transaction whose RecordId
        /// is in the chunk. No entities are fetched.
        /// </summary>
        public void UpdateBankFeedTransactionLinesStatus(IAdapterContext context, int[] bankFeedTransactionIds,
            FeedTransactionStatus feedTransactionStatus)
        {
            // The chunk size is a fixed 200 and is not read from ParameterBlockSize, because no
            // adapter is opened here. For example, 450 IDs give three queued updates of 200, 200
            // and 50.
            const int chunkSize = 200;
            foreach (int[] chunk in bankFeedTransactionIds.Split(chunkSize))
            {
                // The entity only carries the new values. A direct update writes its changed
                // Status field to every row matched by the bucket.
                var entity = new BankFeedTransactionEntity { Status = (int)feedTransactionStatus };

                var bucket = new RelationPredicateBucket();
                bucket.PredicateExpression.Add(
                    BankFeedTransactionFields.RecordId == chunk);
                context.UnitOfWork.AddUpdateEntitiesDirectlyCall(entity, bucket);
            }
        }

        /// <summary>
        /// Queues a direct update of Note on the single transaction with this RecordId. If no row
        /// matches, nothing is updated and no error is raised here.
        /// </summary>
        public void UpdateBankFeedTransactionNote(IAdapterContext context, int bankFeedTransactionId, string note)
        {
            var entity = new BankFeedTransactionEntity { Note = note };

            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(
                BankFeedTransactionFields.RecordId == bankFeedTransactionId);

            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(entity, bucket);
        }

        /// <summary>
        /// Returns those bank feed account IDs that have at least one transaction, optionally only
        /// transactions in the given status.
        /// </summary>
        public int[] HasBankTransaction(IAdapterContext context, int[] bankFeedAccountIds,
            FeedTransactionStatus? feedTransactionStatus)
        {
            var bankFeedAccountIdsWithTransaction = new List<int>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedAccountIds.Split(blockSize))
                {
                    // The inner join from events to transactions drops events without
                    // transactions, so an account with only empty events is not reported.
                    EntityQuery<BankFeedEventEntity> query = new QueryFactory().BankFeedEvent
                        .From(QueryTarget.InnerJoin(BankFeedEventEntity.Relations.BankFeedTransactionEntityUsingBankFeedEventId))
                        .Where(BankFeedEventFields.BankFeedAccountId == currentBlock);

                    // A null status means any status counts.
                    if (feedTransactionStatus.HasValue)
                    {
                        query = query.AndWhere(BankFeedTransactionFields.Status == (int)feedTransactionStatus.Value);
                    }

                    // The join yields one row per transaction, so an account repeats once for each
                    // of its transactions. The Distinct below collapses these repeats.
                    bankFeedAccountIdsWithTransaction.AddRange(
                        adapter.FetchQuery(query.Select(BankFeedEventFields.BankFeedAccountId)).Select(row => (int)row[0]));
                }
            }

            return bankFeedAccountIdsWithTransaction.Distinct().ToArray();
        }

        /// <summary>
        /// Fetches journal-line links by their own RecordId, with no related entities prefetched.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLines(IAdapterContext context,
            int[] bankFeedJournalLineIds)
        {
            var resultsBankFeedLine = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedJournalLineIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedJournalLine.Where(
                        BankFeedJournalLineFields.RecordId == currentBlock);

                    resultsBankFeedLine.AddRange(
                        adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }
            }

            return resultsBankFeedLine;
        }

        /// <summary>
        /// Looks up links by JournalLineId, not by RecordId, and prefetches journal line → journal
        /// transaction → business event for each link.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLineByJournalLineIds(IAdapterContext context, 
            int[] journalLineIds)
        {
            var resultsBankFeedLine = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in journalLineIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedJournalLine
                        .WithPath(BankFeedJournalLineEntity.PrefetchPathJournalLine
                            .WithSubPath(JournalLineEntity.PrefetchPathJournalTransaction
                                .WithSubPath(JournalTransactionEntity.PrefetchPathBusinessEvent)))
                        .Where(BankFeedJournalLineFields.JournalLineId == currentBlock);

                    resultsBankFeedLine.AddRange(
                        adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }
            }

            return resultsBankFeedLine;
        }

        /// <summary>
        /// Returns the journal-line links for one account, found through the join link →
        /// transaction → event → bank feed account. The dates bound the linked transaction's Date.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLines(
            IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter)
        {

            // AccountId is the only required filter field; without it the method throws before
            // building any query.
            if (!filter.AccountId.HasValue)
            {
                throw new ArgumentOutOfRangeException(nameof(filter), "AccountId is required");
            }

            QueryFactory factory = new QueryFactory();
            IEntityQuery<BankFeedJournalLineEntity> query =
                factory.BankFeedJournalLine
                    .From(factory.BankFeedJournalLine
                        .InnerJoin(BankFeedJournalLineEntity.Relations.BankFeedTransactionEntityUsingBankFeedTransactionId)
                        .InnerJoin(BankFeedTransactionEntity.Relations.BankFeedEventEntityUsingBankFeedEventId)
                        .InnerJoin(BankFeedEventEntity.Relations.BankFeedAccountEntityUsingBankFeedAccountId))
                    .Where(BankFeedAccountFields.AccountId == filter.AccountId.Value);

            // A StartDate outside SQL Server's datetime range, such as DateTime's default value,
            // is treated as no lower bound. This keeps out-of-range values from ever being sent as
            // parameters.
            if (filter.StartDate >= SqlDateTime.MinValue.Value &&
                filter.StartDate <= SqlDateTime.MaxValue.Value)
            {
                query = query.Where(BankFeedTransactionFields.Date >= filter.StartDate);
            }

            // The same range check applies to EndDate. A value outside the range adds no upper
            // bound, so a filter with only AccountId returns all of that account's links.
            if (filter.EndDate >= SqlDateTime.MinValue.Value &&
                filter.EndDate <= SqlDateTime.MaxValue.Value)
            {
                query = query.Where(BankFeedTransactionFields.Date <= filter.EndDate);
            }

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query);
            }
        }

        /// <summary>
        /// Returns links whose (BankFeedTransactionId, business event RecordId) pair is in the
        /// given list and whose journal line is on accountId. The related journal line, journal
        /// transaction and business event are prefetched.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetApprovedBankTransactionLines(
            IAdapterContext context,
            int accountId,
            Tuple<int, int>[] bankFeedTransactionIdAndBusinessEventIds)
        {
            var outputBankFeedJournalLines = new List<BankFeedJournalLineEntity>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // Each pair takes two parameters.
                int blockSize = adapter.ParameterBlockSize / 2;
                // blockSize is ParameterBlockSize / 2, because each pair needs two parameters.
                foreach (Tuple<int, int>[] currentBlock in bankFeedTransactionIdAndBusinessEventIds.Split(blockSize))
                {
                    var factory = new QueryFactory();
                    // The joins are needed for filtering on JournalLineFields.AccountRecordId and
                    // BusinessEventFields.RecordId, while the prefetch path loads the same
                    // entities into the result graph. Distinct keeps the joins from repeating a
                    // link row.
                    IEntityQuery<BankFeedJournalLineEntity> query = factory.BankFeedJournalLine
                        .WithPath(BankFeedJournalLineEntity.PrefetchPathJournalLine
                            .WithSubPath(JournalLineEntity.PrefetchPathJournalTransaction
                                .WithSubPath(JournalTransactionEntity.PrefetchPathBusinessEvent)))
                        .From(factory.BankFeedJournalLine
                            .InnerJoin(BankFeedJournalLineEntity.Relations
                                .JournalLineEntityUsingJournalLineId)
                            .InnerJoin(JournalLineEntity.Relations
                                .JournalTransactionEntityUsingJournalTransactionRecordId)
                            .InnerJoin(JournalTransactionEntity.Relations
                                .BusinessEventEntityUsingBusinessEventId))
                        .Where(JournalLineFields.AccountRecordId == accountId &
                               InPredicateProducers.In(
                                   new IEntityField2[]
                                   {
                                       BankFeedJournalLineFields.BankFeedTransactionId.As("Item1"),
                                       BusinessEventFields.RecordId.As("Item2")
                                   },
                                   currentBlock)
                        ).Distinct();

                    outputBankFeedJournalLines.AddRange(
                        adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }

                // Rewrites each fetched journal transaction after all blocks are loaded, using its
                // business event's values.
                foreach (BankFeedJournalLineEntity bankFeedJournalLine in outputBankFeedJournalLines)
                {
                    // Each level of the prefetched graph may be absent, so links without a full
                    // chain are returned unchanged.
                    if (bankFeedJournalLine.JournalLine != null && bankFeedJournalLine.JournalLine.JournalTransaction != null && bankFeedJournalLine.JournalLine.JournalTransaction.BusinessEvent != null)
                    {
                        JournalTransactionEntity jt = bankFeedJournalLine.JournalLine.JournalTransaction;

                        // The field names cross over: EventIdentifier receives the event's
                        // Description, Description receives the event's Memo, and DateOccurred
                        // receives the event's DateOccurred.
                        IEntityField2 description = jt.Fields[JournalTransactionFields.EventIdentifier.Name];
                        IEntityField2 memo = jt.Fields[JournalTransactionFields.Description.Name];
                        IEntityField2 originalTransactionDate = jt.Fields[JournalTransactionFields.DateOccurred.Name];
                        // ForcedCurrentValueWrite sets both the current and the database value to
                        // the event's value, so these overwritten fields do not look like pending
                        // edits relative to the database.
                        description.ForcedCurrentValueWrite(jt.BusinessEvent.Description, jt.BusinessEvent.Description);
                        memo.ForcedCurrentValueWrite(jt.BusinessEvent.Memo, jt.BusinessEvent.Memo);
                        originalTransactionDate.ForcedCurrentValueWrite(jt.BusinessEvent.DateOccurred, jt.BusinessEvent.DateOccurred);
                    }
                }
            }

            return outputBankFeedJournalLines;
        }

        /// <summary>
        /// Fetches links by RecordId with journal line, journal transaction and business event
        /// prefetched. It then applies the same business-event overwrite of EventIdentifier,
        /// Description and DateOccurred as GetApprovedBankTransactionLines.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesWithJournalLineAndJournalTransaction(
            IAdapterContext context, int[] bankFeedJournalLineIds)
        {
            var outputBankFeedJournalLines = new List<BankFeedJournalLineEntity>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedJournalLineIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedJournalLine.WithPath(
                        BankFeedJournalLineEntity.PrefetchPathJournalLine.WithSubPath(
                            JournalLineEntity.PrefetchPathJournalTransaction.WithSubPath(
                                JournalTransactionEntity.PrefetchPathBusinessEvent))).Where(
                        BankFeedJournalLineFields.RecordId == currentBlock);

                    outputBankFeedJournalLines.AddRange(
                        adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }

                foreach (BankFeedJournalLineEntity bankFeedJournalLine in outputBankFeedJournalLines)
                {
                    if (bankFeedJournalLine.JournalLine != null && bankFeedJournalLine.JournalLine.JournalTransaction != null && bankFeedJournalLine.JournalLine.JournalTransaction.BusinessEvent != null)
                    {
                        JournalTransactionEntity jt = bankFeedJournalLine.JournalLine.JournalTransaction;

                        IEntityField2 description = jt.Fields[JournalTransactionFields.EventIdentifier.Name];
                        IEntityField2 memo = jt.Fields[JournalTransactionFields.Description.Name];
                        IEntityField2 originalTransactionDate = jt.Fields[JournalTransactionFields.DateOccurred.Name];
                        description.ForcedCurrentValueWrite(jt.BusinessEvent.Description, jt.BusinessEvent.Description);
                        memo.ForcedCurrentValueWrite(jt.BusinessEvent.Memo, jt.BusinessEvent.Memo);
                        originalTransactionDate.ForcedCurrentValueWrite(jt.BusinessEvent.DateOccurred, jt.BusinessEvent.DateOccurred);
                    }
                }
            }

            return outputBankFeedJournalLines;
        }

        /// <summary>
        /// bankFeedId is compared with BankFeedTransactionId. The result is all links for that one
        /// transaction, with the journal line chain prefetched, and the query is not split into
        /// blocks.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedId(IAdapterContext context,
            int bankFeedId)
        {
            var resultsBankFeedLine = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var query = new QueryFactory().BankFeedJournalLine.WithPath(
                    BankFeedJournalLineEntity.PrefetchPathJournalLine.WithSubPath(
                        JournalLineEntity.PrefetchPathJournalTransaction.WithSubPath(
                            JournalTransactionEntity.PrefetchPathBusinessEvent))).Where(
                    BankFeedJournalLineFields.BankFeedTransactionId == bankFeedId);

                resultsBankFeedLine.AddRange(
                    adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
            }

            return resultsBankFeedLine;
        }

        /// <summary>
        /// This is the multi-ID form of GetBankFeedJournalLinesByBankFeedId. It uses .In(block),
        /// which produces the same IN filter as comparing with an array.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedIds(IAdapterContext context,
            int[] bankFeedIds)
        {
            var resultBankFeedLines = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // One QueryFactory is reused for every block, because each block builds a separate
                // query from it.
                var factory = new QueryFactory();
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] bankFeedIdBlock in bankFeedIds.Split(blockSize))
                {
                    var query = factory.BankFeedJournalLine
                        .WithPath(BankFeedJournalLineEntity.PrefetchPathJournalLine
                            .WithSubPath(JournalLineEntity.PrefetchPathJournalTransaction
                                .WithSubPath(JournalTransactionEntity.PrefetchPathBusinessEvent)))
                        .Where(BankFeedJournalLineFields.BankFeedTransactionId.In(bankFeedIdBlock));

                    resultBankFeedLines.AddRange(adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }
            }

            return resultBankFeedLines;
        }

        /// <summary>
        /// Returns an account's import records, with the event → bank feed account → account chain
        /// and the importing user prefetched.
        /// </summary>
        public IEnumerable<IBankFeedImportInformation> GetBankFeedImportInformationByAccountId(IAdapterContext context,
            int accountId)
        {
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var factory = new QueryFactory();
                // The joins include the user relation, so import records without a matching user
                // are dropped. Only events whose Type is Import are kept.
                var query = factory.BankFeedImportInformation.WithPath(
                        BankFeedImportInformationEntity.PrefetchPathBankFeedEvent.WithSubPath(
                            BankFeedEventEntity.PrefetchPathBankFeedAccount.WithSubPath(
                                BankFeedAccountEntity.PrefetchPathAccount)))
                    .WithPath(BankFeedImportInformationEntity.PrefetchPathUser)
                    .From(factory.BankFeedImportInformation
                        .InnerJoin(BankFeedImportInformationEntity.Relations.BankFeedEventEntityUsingBankFeedEventId)
                        .InnerJoin(
                            BankFeedEventEntity.Relations.BankFeedAccountEntityUsingBankFeedAccountId)
                        .InnerJoin(
                            UserEntity.Relations.BankFeedImportInformationEntityUsingUserId))
                    .Where(BankFeedAccountFields.AccountId == accountId &
                           BankFeedEventFields.Type == BankFeedEventType.Import);

                return adapter.FetchQueryEntity<BankFeedImportInformationEntity>(query);
            }
        }

        /// <summary>
        /// Returns every transaction of one feed event as full entities.
        /// </summary>
        public IEnumerable<IBankFeedTransactionLine> GetBankFeedImportTransactionsByBankFeedEventId(
            IAdapterContext context, int bankFeedEventId)
        {
            IEntityQuery<BankFeedTransactionEntity> query = new QueryFactory().BankFeedTransaction
                .Where(BankFeedTransactionFields.BankFeedEventId == bankFeedEventId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity<BankFeedTransactionEntity>(query);
            }
        }

        public IEnumerable<ISAPIBankFeedTransaction> GetBankFeedImportTransactionIdAndDateByBankFeedEventId(
            IAdapterContext context, int bankFeedEventId)
        {
            // Only Date and RecordId are fetched; other fields of the returned transactions stay
            // unloaded.
            IEntityQuery<BankFeedTransactionEntity> query = new QueryFactory().BankFeedTransaction
                .Include(BankFeedTransactionFields.Date,
                    BankFeedTransactionFields.RecordId)
                .Where(BankFeedTransactionFields.BankFeedEventId == bankFeedEventId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity<BankFeedTransactionEntity>(query);
            }
        }

        /// <summary>
        /// Returns null when no event has this RecordId.
        /// </summary>
        public ISAPIBankFeedEvent GetBankFeedEventByBankFeedEventId(IAdapterContext context, int bankFeedEventId)
        {
            IEntityQuery<BankFeedEventEntity> query = new QueryFactory().BankFeedEvent
                .Where(BankFeedEventFields.RecordId == bankFeedEventId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity<BankFeedEventEntity>(query).FirstOrDefault();
            }
        }

        /// <summary>
        /// Projects only RecordId, so existence is checked without building an entity.
        /// </summary>
        public bool CheckBankFeedEventIsExist(IAdapterContext context, int bankFeedEventId)
        {
            DynamicQuery query = new QueryFactory().BankFeedEvent
                .Where(BankFeedEventFields.RecordId == bankFeedEventId)
                .Select(BankFeedEventFields.RecordId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQuery(query).Count > 0;
            }
        }

        /// <summary>
        /// Returns every link for the given transaction IDs, with business event lines (the event's
        /// lines relation taken via its parent) prefetched under each business event. No filter on
        /// how a link was created is applied here.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesCreatedByAutoMatching(IAdapterContext context, int[] bankFeedTransactionIds)
        {
            var resultsBankFeedLine = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedTransactionIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedJournalLine
                        .WithPath(BankFeedJournalLineEntity.PrefetchPathJournalLine
                            .WithSubPath(JournalLineEntity.PrefetchPathJournalTransaction
                                .WithSubPath(JournalTransactionEntity.PrefetchPathBusinessEvent
                                    .WithSubPath(BusinessEventEntity.PrefetchPathBusinessEventLinesUsingParent)))
                            )
                        .Where(BankFeedJournalLineFields.BankFeedTransactionId == currentBlock);

                    resultsBankFeedLine.AddRange(
                        adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }
            }

            return resultsBankFeedLine;
        }

        /// <summary>
        /// Fetches links by transaction ID with a slim graph, in which WithInclusions limits each
        /// prefetched entity to the listed fields.
        /// </summary>
        public IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedTransactionIds(
            IAdapterContext context,
            int[] bankFeedTransactionIds)
        {
            var resultsBankFeedLine = new List<IBankFeedJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in bankFeedTransactionIds.Split(blockSize))
                {
                    // JournalTransactionRecordId and BusinessEventId are the fields the next
                    // prefetch step relates on, so they are in the inclusion lists alongside the
                    // data fields.
                    IEntityQuery<BankFeedJournalLineEntity> query = new QueryFactory().BankFeedJournalLine
                        .Where(BankFeedJournalLineFields.BankFeedTransactionId == currentBlock).WithPath(
                            BankFeedJournalLineEntity.PrefetchPathJournalLine.WithInclusions(
                                    JournalLineFields.JournalTransactionRecordId,
                                    JournalLineFields.ReconciledDate).WithSubPath(
                                    JournalLineEntity.PrefetchPathJournalTransaction.WithInclusions(
                                            JournalTransactionFields.DatePosted,
                                            JournalTransactionFields.DateOccurred,
                                            JournalTransactionFields.JournalType,
                                            JournalTransactionFields.BusinessEventId,
                                            JournalTransactionFields.Status)
                                        .WithSubPath(JournalTransactionEntity.PrefetchPathBusinessEvent
                                            .WithInclusions(
                                                BusinessEventFields.RecordId,
                                                BusinessEventFields.Type,
                                                BusinessEventFields.BfcreationRuleId))));

                    resultsBankFeedLine.AddRange(adapter.FetchQueryEntity<BankFeedJournalLineEntity>(query));
                }
            }

            return resultsBankFeedLine;
        }

        /// <summary>
        /// Queues removal of one feed event's transactions and of the dismissals that reference
        /// them.
        /// </summary>
        public void DeleteBankFeedTransactions(IAdapterContext context, int bankFeedEventId)
        {
            // The dismissal deletes find their rows with a subquery over this event's
            // transactions. They are queued before the transaction delete so that the subquery
            // still has transactions to match.
            DeleteSuggestionDismissalsByBankFeedEventId(context, bankFeedEventId);

            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(
                BankFeedTransactionFields.BankFeedEventId == bankFeedEventId);

            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedTransactionEntity), bucket);
        }

        /// <summary>
        /// Queues two direct deletes, one for record dismissals and one for category dismissals,
        /// each keyed on transactions of the event.
        /// </summary>
        private void DeleteSuggestionDismissalsByBankFeedEventId(IAdapterContext context, int bankFeedEventId)
        {
            // The query selects the event's transaction RecordIds. It is used as an IN subquery,
            // so no IDs are fetched into memory and there is no parameter-block limit.
            DynamicQuery query = new QueryFactory().BankFeedTransaction
                .Where(BankFeedTransactionFields.BankFeedEventId == bankFeedEventId)
                .Select(BankFeedTransactionFields.RecordId);

            // The same query object serves both deletes, and each delete compares its own
            // BankFeedTransactionId column against it.
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedRecordSuggestionDismissalEntity),
                new RelationPredicateBucket(
                    InPredicateProducers.In(BankFeedRecordSuggestionDismissalFields.BankFeedTransactionId, query)));

            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedCategorySuggestionDismissalEntity),
                new RelationPredicateBucket(
                    InPredicateProducers.In(BankFeedCategorySuggestionDismissalFields.BankFeedTransactionId, query)));
        }

        /// <summary>
        /// Queues deletion of every import record tied to the event.
        /// </summary>
        public void DeleteBankFeedImportInformation(IAdapterContext context, int bankFeedEventId)
        {
            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(
                BankFeedImportInformationFields.BankFeedEventId == bankFeedEventId);

            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedImportInformationEntity), bucket);
        }

        /// <summary>
        /// Queues deletion of the event row itself. Its transactions, import records and dismissals
        /// have their own delete methods above.
        /// </summary>
        public void DeleteBankFeedEvent(IAdapterContext context, int bankFeedEventId)
        {
            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(
                BankFeedEventFields.RecordId == bankFeedEventId);

            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedEventEntity), bucket);
        }

        /// <summary>
        /// Sets MatchingType on every link of this transaction, not on a single link.
        /// </summary>
        public void UpdateBankFeedJournalLineMatchingType(IAdapterContext context, int bankFeedTransactionId,
            int matchingType)
        {
            var entity = new BankFeedJournalLineEntity { MatchingType = matchingType };

            var bucket = new RelationPredicateBucket();
            bucket.PredicateExpression.Add(
                BankFeedJournalLineFields.BankFeedTransactionId == bankFeedTransactionId);

            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(entity, bucket);
        }

        /// <summary>
        /// Inserts only the record dismissals not already stored. Existing pairs are left
        /// untouched, so their DismissedAtUtc is not refreshed.
        /// </summary>
        public void UpsertRecordSuggestionDismissals(
            IAdapterContext context,
            IList<IBankFeedRecordSuggestionDismissalPair> dismissals)
        {
            // Null or empty input returns without opening an adapter.
            if (dismissals == null || dismissals.Count == 0)
            {
                return;
            }

            // Duplicates in the input are grouped on (BankFeedTransactionId, BusinessEventId) and
            // the first of each group is kept. Input (5,9),(5,9),(5,10) becomes (5,9),(5,10).
            List<IBankFeedRecordSuggestionDismissalPair> distinctDismissals = dismissals
                .GroupBy(d => new { d.BankFeedTransactionId, d.BusinessEventId })
                .Select(g => g.First())
                .ToList();

            // These are the transaction IDs used to load the dismissals already stored; in the
            // example above they are [5].
            int[] bankFeedTransactionIds = distinctDismissals
                .Select(d => d.BankFeedTransactionId)
                .Distinct()
                .ToArray();

            // Tuple has value equality, so the Contains check below matches on both IDs.
            var existingDismissals = new HashSet<Tuple<int, int>>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var existingCollection = new EntityCollection<BankFeedRecordSuggestionDismissalEntity>();
                var filter = new RelationPredicateBucket();
                // This fetch is one IN query over all transaction IDs and is not split into
                // blocks.
                filter.PredicateExpression.Add(
                    BankFeedRecordSuggestionDismissalFields.BankFeedTransactionId == bankFeedTransactionIds);
                adapter.FetchEntityCollection(existingCollection, filter);

                foreach (BankFeedRecordSuggestionDismissalEntity existingDismissal in existingCollection)
                {
                    existingDismissals.Add(Tuple.Create(
                        existingDismissal.BankFeedTransactionId,
                        existingDismissal.BusinessEventId));
                }
            }

            // One timestamp is taken for the whole batch, so all new rows get the same
            // DismissedAtUtc.
            DateTime utcNow = DateTime.UtcNow;
            foreach (IBankFeedRecordSuggestionDismissalPair dismissal in distinctDismissals)
            {
                // A pair already in the database is skipped. In the example, if (5,9) is stored,
                // only (5,10) is queued.
                if (existingDismissals.Contains(
                    Tuple.Create(dismissal.BankFeedTransactionId, dismissal.BusinessEventId)))
                {
                    continue;
                }

                var entity = new BankFeedRecordSuggestionDismissalEntity
                {
                    BankFeedTransactionId = dismissal.BankFeedTransactionId,
                    BusinessEventId = dismissal.BusinessEventId,
                    DismissedAtUtc = utcNow
                };

                // The new entity is only queued; it is saved when the unit of work is committed.
                context.UnitOfWork.AddEntityForSave(entity);
            }
        }

        /// <summary>
        /// Inserts a category dismissal for the (transaction, account) pair unless one is already
        /// stored. An existing row is not changed.
        /// </summary>
        public void UpsertCategorySuggestionDismissal(
            IAdapterContext context,
            IBankFeedCategorySuggestionDismissalPair dismissal)
        {
            bool dismissalExists = false;
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var filter = new RelationPredicateBucket();
                // An existing row must match both BankFeedTransactionId and AccountId, so the same
                // transaction can hold dismissals for several accounts.
                filter.PredicateExpression.Add(
                    BankFeedCategorySuggestionDismissalFields.BankFeedTransactionId == dismissal.BankFeedTransactionId);
                filter.PredicateExpression.AddWithAnd(
                    BankFeedCategorySuggestionDismissalFields.AccountId == dismissal.AccountId);

                var existingCollection = new EntityCollection<BankFeedCategorySuggestionDismissalEntity>();
                adapter.FetchEntityCollection(existingCollection, filter);

                dismissalExists = existingCollection.Count > 0;
            }

            if (dismissalExists)
            {
                return;
            }

            // The new row takes the pair from the input and the current UTC time.
            var entity = new BankFeedCategorySuggestionDismissalEntity
            {
                BankFeedTransactionId = dismissal.BankFeedTransactionId,
                AccountId = dismissal.AccountId,
                DismissedAtUtc = DateTime.UtcNow
            };

            context.UnitOfWork.AddEntityForSave(entity);
        }

        /// <summary>
        /// Returns the category dismissals stored for the given transactions as plain pairs,
        /// without DismissedAtUtc. An empty list is returned for null or empty input.
        /// </summary>
        public IList<IBankFeedCategorySuggestionDismissalPair> GetCategorySuggestionDismissals(
            IAdapterContext context,
            IList<int> bankFeedTransactionIds)
        {
            if (bankFeedTransactionIds == null || bankFeedTransactionIds.Count == 0)
            {
                return new List<IBankFeedCategorySuggestionDismissalPair>();
            }

            // Duplicate IDs are removed before splitting, so a transaction is never queried twice
            // and the blocks carry no wasted parameters.
            int[] distinctIds = bankFeedTransactionIds.Distinct().ToArray();
            var results = new List<IBankFeedCategorySuggestionDismissalPair>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in distinctIds.Split(blockSize))
                {
                    var collection = new EntityCollection<BankFeedCategorySuggestionDismissalEntity>();
                    var filter = new RelationPredicateBucket();
                    filter.PredicateExpression.Add(
                        BankFeedCategorySuggestionDismissalFields.BankFeedTransactionId == currentBlock);

                    adapter.FetchEntityCollection(collection, filter);

                    // Entities are copied into BankFeedCategorySuggestionDismissalPair objects, so
                    // callers get no LLBLGen entities back.
                    foreach (BankFeedCategorySuggestionDismissalEntity entity in collection)
                    {
                        results.Add(new BankFeedCategorySuggestionDismissalPair
                        {
                            BankFeedTransactionId = entity.BankFeedTransactionId,
                            AccountId = entity.AccountId
                        });
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// This is the record-dismissal counterpart of GetCategorySuggestionDismissals. It has the
        /// same empty-input result, deduplication and splitting, and returns
        /// (BankFeedTransactionId, BusinessEventId) pairs.
        /// </summary>
        public IList<IBankFeedRecordSuggestionDismissalPair> GetRecordSuggestionDismissals(
            IAdapterContext context,
            IList<int> bankFeedTransactionIds)
        {
            if (bankFeedTransactionIds == null || bankFeedTransactionIds.Count == 0)
            {
                return new List<IBankFeedRecordSuggestionDismissalPair>();
            }

            // Deduplicating keeps a repeated ID from producing repeated result pairs, because each
            // ID is queried only once.
            int[] distinctIds = bankFeedTransactionIds.Distinct().ToArray();
            var results = new List<IBankFeedRecordSuggestionDismissalPair>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in distinctIds.Split(blockSize))
                {
                    var collection = new EntityCollection<BankFeedRecordSuggestionDismissalEntity>();
                    var filter = new RelationPredicateBucket();
                    filter.PredicateExpression.Add(
                        BankFeedRecordSuggestionDismissalFields.BankFeedTransactionId == currentBlock);

                    adapter.FetchEntityCollection(collection, filter);

                    foreach (BankFeedRecordSuggestionDismissalEntity entity in collection)
                    {
                        results.Add(new BankFeedRecordSuggestionDismissalPair
                        {
                            BankFeedTransactionId = entity.BankFeedTransactionId,
                            BusinessEventId = entity.BusinessEventId
                        });
                    }
                }
            }

            return results;
        }
    }
}
