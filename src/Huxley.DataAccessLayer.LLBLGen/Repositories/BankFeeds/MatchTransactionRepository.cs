/*
 * Supplies bank-feed matching queries. The date and settlement-id rules each build a predicate and
 * pass it to this class's shared matching methods, which filter candidate bank/journal pairs. The
 * rule fetches load active income and expense rules, prefetching their conditions and allocations
 * ordered by priority, and GetAllMatchRules loads rules by id in parameter-sized blocks. Each
 * fetch opens its own HuxleyAdapter on the context's connection and disposes it before returning.
 * WithCondition folds one rule condition's values into OR predicates, handing most of them back
 * through ref parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.Core.Extensions;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.TypedViewClasses;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Collections;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public partial class MatchTransactionRepository : IMatchTransactionRepository
    {
        /// <summary>
        /// nameof makes each of these two constants equal to its own identifier text.
        /// </summary>
        private const string ReversalBusinessEvent = nameof(ReversalBusinessEvent);
        private const string PaymentBusinessEvent = nameof(PaymentBusinessEvent);
        /// <summary>
        /// Memo prefixes searched for when a settlement id has to be taken from the journal
        /// transaction description instead of the line description.
        /// </summary>
        private const string PrimarySettlementMemoPrefix = "Online Payments";
        private const string SecondSettlementMemoPrefix = "VALNEVIK Deposit";
        /// <summary>
        /// Prepended, with a space, to the bank description before the settlement-id rule searches
        /// it for a journal-side id.
        /// </summary>
        private const string FixedPrefix = "FIXED_PREFIX:";

        /// <summary>
        /// Example: line "Payment SID:ABC123" gives "ABC123". Line without the marker and
        /// transaction "Ref Online Payments 9876" gives "9876". If neither source yields an id, the
        /// line description is returned unchanged.
        /// </summary>
        private string GetSettlementId(string journalLineDescription, string journalTransactionDescription)
        {
            var settlementId = journalLineDescription;
            // Stays -1 when the line description is null or empty, so the transaction-description
            // fallback still runs.
            int index = -1;
            if (!string.IsNullOrEmpty(journalLineDescription))
            {
                index = journalLineDescription.IndexOf("SID:");
                if (index > -1)
                {
                    // Adding 4 skips the marker itself; everything after it, trailing text
                    // included, becomes the id.
                    settlementId = journalLineDescription.Substring(index + 4);
                }
            }

            // The fallback is used only when no "SID:" marker was found.
            if (index == -1 && !string.IsNullOrEmpty(journalTransactionDescription))
            {
                var primaryPrefixIndex = journalTransactionDescription.IndexOf(PrimarySettlementMemoPrefix);
                var secondPrefixIndex = journalTransactionDescription.IndexOf(SecondSettlementMemoPrefix);

                // When both prefixes occur, the primary prefix's position wins even if the second
                // prefix comes earlier.
                var prefixIndex = primaryPrefixIndex > -1 ? primaryPrefixIndex : secondPrefixIndex;
                if (prefixIndex > -1)
                {
                    // Replace removes every occurrence of either prefix in the remaining text, not
                    // only the leading one; TrimStart strips leading spaces but keeps trailing
                    // ones.
                    settlementId = journalTransactionDescription.Substring(prefixIndex)
                        .Replace(PrimarySettlementMemoPrefix, string.Empty).Replace(SecondSettlementMemoPrefix, string.Empty)
                        .TrimStart();
                }
            }

            // Can be null or empty when the line description was and the fallback found no prefix.
            return settlementId;
        }

        public IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionByDateAndAmountRule(
            IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter,
            IList<IMatchBankTransactionsWithJournalLines> matchedResult)
        {
            // Compares calendar days only, so times of day are ignored. Under lifted nullable
            // equality, a missing journal occurred date makes the comparison false.
            return this.GetMatchTransactionByAmountAndOtherField(
                context,
                filter,
                matchedResult,
                data => data.Date.Date == data.JournalTransactionDateOccurred?.Date
            );
        }

        public IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionBySettlementIdRule(
            IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter,
            IList<IMatchBankTransactionsWithJournalLines> matchedResult,
            bool shouldFilterByDateRange = false)
        {
            // A pair matches when the prefixed bank description contains either the text after
            // "SID:" in the journal line description, or the journal transaction description with
            // both memo prefixes removed and trimmed. The substring length is the full description
            // length, which reaches the end from any start.
            return this.GetMatchTransactionBySettlementId(
                context,
                filter,
                matchedResult,
                data =>
                    ((FixedPrefix + " " + data.BankTransactionDescription)
                     .DbCharIndex(
                         data.JournalLineDescription.DbSubString(
                             data.JournalLineDescription.DbCharIndex("SID:") +
                             4,
                             string.IsNullOrEmpty(data.JournalLineDescription) ? 0 : data.JournalLineDescription.Length)) > 0
                     ||
                     (FixedPrefix + " " + data.BankTransactionDescription)
                       .DbCharIndex((string.IsNullOrEmpty(data.JournalTransactionDescription)
                                        ? string.Empty
                                        : data.JournalTransactionDescription.Replace(
                                              PrimarySettlementMemoPrefix, string.Empty)
                                          .Replace(
                                              SecondSettlementMemoPrefix, string.Empty)
                                          .Trim())) > 0),

                shouldFilterByDateRange
            );
        }

        /// <summary>
        /// Returns active income and expense rules that apply to all accounts or are linked to
        /// accountId. Rules whose allocation targets accountId itself are excluded. The inner join
        /// on conditions drops rules that have no condition rows. The prefetch loads only
        /// conditions whose criteria value is non-null.
        /// </summary>
        public IEnumerable<BankFeedRuleEntity> GetMatchingRules(IAdapterContext context, int accountId)
        {
            var entityQuery = new QueryFactory().BankFeedRule
                .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleConditions.WithFilter(BankFeedRuleConditionFields.CriteriaValue.IsNotNull()),
                    BankFeedRuleEntity.PrefetchPathBankFeedRuleAllocations.WithOrdering(BankFeedRuleAllocationFields.LineNumber.Ascending()))
                .From(QueryTarget.LeftJoin(BankFeedRuleEntity.Relations.BankFeedRuleAccountEntityUsingBankFeedRuleId)
                    .LeftJoin(BankFeedRuleEntity.Relations.BankFeedRuleAllocationEntityUsingBankFeedRuleId)
                    .InnerJoin(BankFeedRuleEntity.Relations.BankFeedRuleConditionEntityUsingBankFeedRuleId))
                .Where(BankFeedRuleFields.IsActive == true)
                .AndWhere((BankFeedRuleFields.ApplyToAllAccounts == true).Or(BankFeedRuleAccountFields.AccountId == accountId))
                .AndWhere(BankFeedRuleFields.RuleType.In(BankFeedRuleType.IncomeType, BankFeedRuleType.ExpenseType)
                          .And((BankFeedRuleAllocationFields.AccountId == DBNull.Value).Or(BankFeedRuleAllocationFields.AccountId != accountId)))
                .OrderBy(BankFeedRuleFields.Priority.Ascending());

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(entityQuery);
            }
        }

        /// <summary>
        /// Same query as GetMatchingRules without the account-link filter, so rules tied to other
        /// accounts are included. Allocations to accountId are still excluded.
        /// </summary>
        public IEnumerable<BankFeedRuleEntity> GetMatchingRulesForAllTransactions(IAdapterContext context, int accountId)
        {
            var entityQuery = new QueryFactory().BankFeedRule
                .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleConditions.WithFilter(BankFeedRuleConditionFields.CriteriaValue.IsNotNull()),
                    BankFeedRuleEntity.PrefetchPathBankFeedRuleAllocations.WithOrdering(BankFeedRuleAllocationFields.LineNumber.Ascending()))
                .From(QueryTarget.LeftJoin(BankFeedRuleEntity.Relations.BankFeedRuleAccountEntityUsingBankFeedRuleId)
                    .LeftJoin(BankFeedRuleEntity.Relations.BankFeedRuleAllocationEntityUsingBankFeedRuleId)
                    .InnerJoin(BankFeedRuleEntity.Relations.BankFeedRuleConditionEntityUsingBankFeedRuleId))
                .Where(BankFeedRuleFields.IsActive == true)
                .AndWhere(BankFeedRuleFields.RuleType.In(BankFeedRuleType.IncomeType, BankFeedRuleType.ExpenseType)
                          .And((BankFeedRuleAllocationFields.AccountId == DBNull.Value).Or(BankFeedRuleAllocationFields.AccountId != accountId)))
                .OrderBy(BankFeedRuleFields.Priority.Ascending());

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(entityQuery);
            }
        }

        /// <summary>
        /// Fetches rules by id, one query per block of at most ParameterBlockSize ids, so no single
        /// query exceeds that parameter count. Results are concatenated in block order, and
        /// priority ordering holds only within each block. Allocations come with their Account, but
        /// conditions are not loaded.
        /// </summary>
        public IEnumerable<BankFeedRuleEntity> GetAllMatchRules(IAdapterContext context, int[] ruleIds)
        {
            var rules = new List<BankFeedRuleEntity>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var partitionSize = adapter.ParameterBlockSize;
                foreach (var idBlock in ruleIds.Split(partitionSize))
                {
                    var entityQuery = new QueryFactory().BankFeedRule
                        .WithPath(
                             BankFeedRuleEntity.PrefetchPathBankFeedRuleAllocations.WithOrdering(BankFeedRuleAllocationFields.LineNumber.Ascending())
                                 .WithSubPath(BankFeedRuleAllocationEntity.PrefetchPathAccount))
                        .From(QueryTarget.LeftJoin(BankFeedRuleEntity.Relations.BankFeedRuleAccountEntityUsingBankFeedRuleId))
                        .Where(BankFeedRuleFields.RecordId == idBlock)
                        .OrderBy(BankFeedRuleFields.Priority.Ascending());
                    rules.AddRange(adapter.FetchQueryEntity(entityQuery));
                }
            }

            return rules;
        }

        /// <summary>
        /// Throws on a null context, then returns every Card row with no filter.
        /// </summary>
        public IEnumerable<CardEntity> GetContacts(IAdapterContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var entityQuery = new QueryFactory().Card;
                return adapter.FetchQueryEntity(entityQuery);
            }
        }

        /// <summary>
        /// For TextField conditions, each value word is ORed onto textFieldPredicate. Contains also
        /// ORs it onto descriptionDisplayPredicate, while BeginsWith and EndsWith OR it onto
        /// descriptionPredicate. Any other match kind adds nothing. For Amount conditions, each
        /// word ORs an equality on Amount and a Contains on amountField. Only textFieldPredicate
        /// comes back as the return value; the other predicates reach the caller through ref. Other
        /// criteria fields leave everything unchanged. Example: value "rent,lease" with Contains
        /// adds two Contains terms to the text field and to the display field.
        /// </summary>
        private static IPredicate WithCondition(IBankFeedRuleCondition condition, IPredicate textFieldPredicate,
            Expression descriptionDisplayField, EntityField2 descriptionFieldCondition, EntityField2 amountField,
            ref IPredicate descriptionDisplayPredicate, ref IPredicate descriptionPredicate, ref IPredicate amountFieldPredicate,
            ref IPredicate amountDisplayPredicate, BankFeedRuleCriteriaMatch bankFeedRuleCriteriaMatch)
        {
            // The word list drives both branches: one predicate term is added per word.
            var words = StringUtility.GetWordsFromCommerDelimited(condition.CriteriaValue);
            if (condition.CriteriaField == BankFeedRuleCriteriaField.TextField)
            {
                foreach (var bankTransactionWord in words)
                {
                    if (bankFeedRuleCriteriaMatch == BankFeedRuleCriteriaMatch.Contains)
                    {
                        textFieldPredicate = textFieldPredicate.Or(BankFeedTransactionFields.TextField.Contains(bankTransactionWord));
                        descriptionDisplayPredicate = descriptionDisplayPredicate.Or(descriptionDisplayField.Contains(bankTransactionWord));
                    }
                    else if (bankFeedRuleCriteriaMatch == BankFeedRuleCriteriaMatch.BeginsWith)
                    {
                        textFieldPredicate = textFieldPredicate.Or(BankFeedTransactionFields.TextField.StartsWith(bankTransactionWord));
                        descriptionPredicate = descriptionPredicate.Or(descriptionFieldCondition.StartsWith(bankTransactionWord));
                    }
                    else if (bankFeedRuleCriteriaMatch == BankFeedRuleCriteriaMatch.EndsWith)
                    {
                        textFieldPredicate = textFieldPredicate.Or(BankFeedTransactionFields.TextField.EndsWith(bankTransactionWord));
                        descriptionPredicate = descriptionPredicate.Or(descriptionFieldCondition.EndsWith(bankTransactionWord));
                    }
                }
            }

            else if (condition.CriteriaField == BankFeedRuleCriteriaField.Amount)
            {
                foreach (var amountString in words)
                {
                    // Each amount word is compared for exact equality with the stored amount. The
                    // display-field term is looser, a substring match on the same text.
                    amountFieldPredicate = amountFieldPredicate.Or(BankFeedTransactionFields.Amount.Equal(amountString));
                    amountDisplayPredicate = amountDisplayPredicate.Or(amountField.Contains(amountString));
                }
            }

            // Returning the possibly extended text predicate lets the caller chain conditions
            // without passing it by ref.
            return textFieldPredicate;
        }
    }
}
