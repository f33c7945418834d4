/*
 * Reads bank feed transactions, journal lines and business events through LLBLGen QuerySpec
 * queries and pairs them for reconciliation. Matching runs through MatchUnmatched. It loads the
 * unmatched journal lines once and walks the unmatched bank transactions oldest first. A pick
 * function chooses lines for each transaction: either one line of exact amount, or a settlement
 * group whose amounts sum to the transaction. A transaction or line is claimed once across the run
 * and any earlier matchedResult. Other members fetch by account, status and date range, with
 * DateRange treating out-of-range dates as no bound, or by id lists split into blocks of the
 * adapter's ParameterBlockSize. Every database call runs inside a HuxleyAdapter created for it and
 * disposed after.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.TypedViewClasses;
using VALNEVIK.Huxley.Utilities.Collections;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public partial class MatchTransactionRepository
    {
        /// <summary>
        /// nameof gives each constant its own name as text, and that text is compared with
        /// BusinessEvent.Type, so renaming a constant changes the value queried.
        /// </summary>
        private const string InvoiceBusinessEvent = nameof(InvoiceBusinessEvent);
        private const string BillBusinessEvent = nameof(BillBusinessEvent);
        private const string TransferBusinessEvent = nameof(TransferBusinessEvent);

        /// <summary>
        /// Exact-amount matching picks at most one line per transaction. It takes the first
        /// candidate that passes test and whose amount equals the transaction amount; candidates
        /// come lowest journal line id first, since FetchUnmatchedJournalLines orders by id. Both
        /// fetches are limited to the filter's account and dates.
        /// </summary>
        private IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionByAmountAndOtherField(
            IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter,
            IList<IMatchBankTransactionsWithJournalLines> matchedResult,
            Func<MatchTransactionRow, bool> test)
        {
            return MatchUnmatched(context, filter.AccountId, filter.StartDate, filter.EndDate, matchedResult,
                (transaction, rows) => rows.Where(row => row.JournalLineAmount == transaction.Amount)
                    .Where(test).Take(1).Select(row => row.JournalLineId).ToList());
        }

        /// <summary>
        /// Settlement matching groups the candidates that pass test by the key GetSettlementId
        /// makes from the line and transaction descriptions. The first group with a non-empty key
        /// whose amounts sum to the transaction amount is matched whole: for a transaction of 12.50
        /// and lines of 5.00 and 7.50 sharing a key, both line ids are returned. With no such group
        /// an empty list means no match.
        /// </summary>
        private IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionBySettlementId(
            IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter,
            IList<IMatchBankTransactionsWithJournalLines> matchedResult,
            Func<MatchTransactionRow, bool> test,
            bool shouldFilterByDateRange)
        {
            // DateTime.MinValue lies below SQL Server's smallest date, so DateRange drops both
            // bounds and every date is searched when shouldFilterByDateRange is false.
            return MatchUnmatched(context, filter.AccountId,
                shouldFilterByDateRange ? filter.StartDate : DateTime.MinValue,
                shouldFilterByDateRange ? filter.EndDate : DateTime.MinValue,
                matchedResult,
                (transaction, rows) => rows.Where(test)
                    .GroupBy(row => GetSettlementId(row.JournalLineDescription, row.JournalTransactionDescription))
                    .Where(g => !string.IsNullOrEmpty(g.Key) && g.Sum(row => row.JournalLineAmount) == transaction.Amount)
                    .Select(g => g.Select(row => row.JournalLineId).ToList())
                    .FirstOrDefault() ?? new List<int>());
        }

        // Pairs each unmatched bank transaction with the lines that pick chooses from the unmatched journal lines;
        // a transaction or line already in matchedResult or paired once is skipped.
        private IList<IMatchBankTransactionsWithJournalLines> MatchUnmatched(IAdapterContext context, int? accountId,
            DateTime startDate, DateTime endDate, IList<IMatchBankTransactionsWithJournalLines> matchedResult,
            Func<BankFeedTransactionEntity, IEnumerable<MatchTransactionRow>, List<int>> pick)
        {
            // A null matchedResult starts a new list; otherwise the caller's list itself is
            // extended and returned.
            matchedResult = matchedResult ?? new List<IMatchBankTransactionsWithJournalLines>();
            // Ids already taken, seeded from earlier passes, so a transaction or line matched
            // before is never reused.
            var matchedTransactionIds = new HashSet<int>(matchedResult.Select(m => m.BankFeedTransactionId));
            var matchedLineIds = new HashSet<int>(matchedResult.SelectMany(m => m.JournalLineIds));
            // Journal lines are fetched once and materialized; each transaction's candidates are
            // then filtered from this list in memory.
            List<IBankFeedMatchJournalLine> lines = FetchUnmatchedJournalLines(context, accountId, startDate, endDate).ToList();

            // Transactions come oldest first, so when two compete for the same line the earlier
            // one claims it.
            foreach (BankFeedTransactionEntity transaction in
                     FetchBankTransactionLines(context, accountId, startDate, endDate, FeedTransactionStatus.Unmatched))
            {
                if (matchedTransactionIds.Contains(transaction.RecordId))
                {
                    continue;
                }

                // Each candidate row pairs this transaction with a line not yet claimed in this
                // run or an earlier one.
                List<int> lineIds = pick(transaction, lines.Where(l => !matchedLineIds.Contains(l.JournalLineId))
                    .Select(l => ToMatchTransactionRow(transaction, l)));
                // An empty pick leaves the transaction unmatched and its candidate lines free for
                // later transactions.
                if (lineIds.Count == 0)
                {
                    continue;
                }

                // Claiming the ids before the next transaction keeps later picks from reusing
                // these lines.
                matchedTransactionIds.Add(transaction.RecordId);
                matchedLineIds.UnionWith(lineIds);
                matchedResult.Add(new MatchBankTransactionsWithJournalLines
                {
                    BankFeedTransactionId = transaction.RecordId,
                    JournalLineIds = lineIds
                });
            }

            return matchedResult;
        }

        /// <summary>
        /// Only the transaction's date and description are carried; the row's amount is the journal
        /// line's, so pick functions compare it with transaction.Amount themselves.
        /// </summary>
        private static MatchTransactionRow ToMatchTransactionRow(BankFeedTransactionEntity transaction,
            IBankFeedMatchJournalLine line)
        {
            return new MatchTransactionRow
            {
                Date = transaction.Date,
                BankTransactionDescription = transaction.Description,
                JournalLineId = line.JournalLineId,
                JournalLineAmount = line.Amount,
                JournalLineDescription = line.JournalLineDescription,
                JournalTransactionDescription = line.JournalTransactionDescription,
                JournalTransactionDateOccurred = line.DateOccurred
            };
        }

        public IEnumerable<IBankFeedTransactionLine> GetBankTransactionLines(IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter, FeedTransactionStatus status)
        {
            return FetchBankTransactionLines(context, filter.AccountId, filter.StartDate, filter.EndDate, status);
        }

        /// <summary>
        /// Unmatched transactions of every account and date, in no set order.
        /// </summary>
        public IEnumerable<IBankFeedTransactionLine> GetAllUnmatchedBankTransactionLines(IAdapterContext context)
        {
            var query = new QueryFactory().BankFeedTransaction
                .Where(BankFeedTransactionFields.Status == (int)FeedTransactionStatus.Unmatched);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(query);
            }
        }

        /// <summary>
        /// Both bounds are inclusive and always applied, unlike DateRange; there is no account
        /// filter and no ordering.
        /// </summary>
        public IEnumerable<IBankFeedTransactionLine> GetAllUnmatchedBankTransactionLinesByDate(IAdapterContext context,
            DateTime startDate, DateTime endDate)
        {
            var query = new QueryFactory().BankFeedTransaction
                .Where(BankFeedTransactionFields.Status == (int)FeedTransactionStatus.Unmatched)
                .AndWhere(BankFeedTransactionFields.Date >= startDate & BankFeedTransactionFields.Date <= endDate);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(query);
            }
        }

        /// <summary>
        /// Ascending date order here decides which transaction claims a line first in
        /// MatchUnmatched.
        /// </summary>
        private IEnumerable<BankFeedTransactionEntity> FetchBankTransactionLines(IAdapterContext context,
            int? accountId, DateTime startDate, DateTime endDate, FeedTransactionStatus status)
        {
            var query = BankTransactionQuery(accountId, status)
                .AndWhere(DateRange(BankFeedTransactionFields.Date, startDate, endDate))
                .OrderBy(BankFeedTransactionFields.Date.Ascending());

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(query);
            }
        }

        // The transactions of that status on the bank feed accounts of the ledger account.
        private static EntityQuery<BankFeedTransactionEntity> BankTransactionQuery(int? accountId,
            FeedTransactionStatus status)
        {
            var factory = new QueryFactory();
            // Inner joins run through the event to the feed account, so a transaction without
            // either is never returned; the account filter applies to the feed account's ledger
            // AccountId.
            return factory.BankFeedTransaction
                .From(factory.BankFeedTransaction
                    .InnerJoin(BankFeedTransactionEntity.Relations.BankFeedEventEntityUsingBankFeedEventId)
                    .InnerJoin(BankFeedEventEntity.Relations.BankFeedAccountEntityUsingBankFeedAccountId))
                .Where(BankFeedAccountFields.AccountId == accountId)
                .AndWhere(BankFeedTransactionFields.Status == (int)status);
        }

        // The filter's dates as GetBankFeedJournalLines applies them: a date outside SQL Server's range is no bound.
        private static IPredicate DateRange(EntityField2 dateField, DateTime startDate, DateTime endDate)
        {
            var predicate = new PredicateExpression();
            // Bounds are inclusive. DateTime.MinValue (year 1) is below SqlDateTime.MinValue (year
            // 1753), so passing it drops that bound; with both dropped the expression stays empty
            // and adds no condition.
            if (startDate >= SqlDateTime.MinValue.Value && startDate <= SqlDateTime.MaxValue.Value)
            {
                predicate.Add(dateField >= startDate);
            }

            if (endDate >= SqlDateTime.MinValue.Value && endDate <= SqlDateTime.MaxValue.Value)
            {
                predicate.Add(dateField <= endDate);
            }

            return predicate;
        }

        public IEnumerable<IBankFeedMatchJournalLine> GetUnmatchedJournalLines(IAdapterContext context,
            IBankFeedsMatchTransactionFilter filter)
        {
            return FetchUnmatchedJournalLines(context, filter.AccountId, filter.StartDate, filter.EndDate);
        }

        private IEnumerable<IBankFeedMatchJournalLine> FetchUnmatchedJournalLines(IAdapterContext context,
            int? accountId, DateTime startDate, DateTime endDate)
        {
            // Beyond the base query, this excludes reversal events, reconciled lines and journal
            // transactions outside the date range. Ordering by line id fixes which candidate
            // Take(1) and FirstOrDefault in the pick functions see first. ToMatchJournalLine reads
            // the six selected columns by position, so their order must not change.
            DynamicQuery query = UnmatchedJournalLineQuery(accountId)
                .AndWhere(BusinessEventFields.Type != ReversalBusinessEvent)
                .AndWhere(JournalLineFields.ReconciledDate.IsNull())
                .AndWhere(DateRange(JournalTransactionFields.DateOccurred, startDate, endDate))
                .OrderBy(JournalLineFields.RecordId.Ascending())
                .Select(JournalLineFields.RecordId, JournalLineFields.Amount, JournalLineFields.Description,
                    JournalTransactionFields.Description, JournalTransactionFields.DateOccurred,
                    BusinessEventFields.RecordId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // ToList materializes the rows before the adapter is disposed.
                return adapter.FetchQuery(query).Select(ToMatchJournalLine).ToList();
            }
        }

        // The lines on the ledger account of active journal transactions with a business event and no bank feed journal line.
        private static EntityQuery<JournalLineEntity> UnmatchedJournalLineQuery(int? accountId)
        {
            var factory = new QueryFactory();
            // The left join plus the IsNull test on BankFeedJournalLine.RecordId keeps only lines
            // with no bank feed journal line; the inner joins drop lines whose journal transaction
            // or business event is missing.
            return factory.JournalLine
                .From(factory.JournalLine
                    .InnerJoin(JournalLineEntity.Relations.JournalTransactionEntityUsingJournalTransactionRecordId)
                    .InnerJoin(JournalTransactionEntity.Relations.BusinessEventEntityUsingBusinessEventId)
                    .LeftJoin(JournalLineEntity.Relations.BankFeedJournalLineEntityUsingJournalLineId))
                .Where(JournalLineFields.AccountRecordId == accountId)
                .AndWhere(JournalTransactionFields.Status == TransactionStatuses.Active)
                .AndWhere(BankFeedJournalLineFields.RecordId.IsNull());
        }

        public IEnumerable<IBankFeedMatchJournalLine> GetMatchedJournalLines(IAdapterContext context, int[] matchedIds)
        {
            // Lines are fetched by id in blocks of ParameterBlockSize (2000), each compared as a
            // range (IN) below SQL Server's 2100-parameter limit. Unlike
            // FetchUnmatchedJournalLines, no status, reconciliation or event type test applies.
            // BusinessEvent is not joined; BusinessEventId is read from the journal transaction
            // instead, where ToInt turns a null into 0. Ids with no line are simply absent.
            var journalLines = new List<IBankFeedMatchJournalLine>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in matchedIds.Split(blockSize))
                {
                    var factory = new QueryFactory();
                    DynamicQuery query = factory.JournalLine
                        .From(factory.JournalLine
                            .InnerJoin(JournalLineEntity.Relations.JournalTransactionEntityUsingJournalTransactionRecordId))
                        .Where(JournalLineFields.RecordId == currentBlock)
                        .Select(JournalLineFields.RecordId, JournalLineFields.Amount, JournalLineFields.Description,
                            JournalTransactionFields.Description, JournalTransactionFields.DateOccurred,
                            JournalTransactionFields.BusinessEventId);

                    journalLines.AddRange(adapter.FetchQuery(query).Select(ToMatchJournalLine));
                }
            }

            return journalLines;
        }

        /// <summary>
        /// Columns are read by position: id, amount, line description, transaction description,
        /// date occurred, business event id. Descriptions that come back as DBNull become null
        /// through as.
        /// </summary>
        private static IBankFeedMatchJournalLine ToMatchJournalLine(object[] values)
        {
            return new BankFeedMatchJournalLine
            {
                JournalLineId = ToInt(values[0]),
                Amount = Convert.ToDecimal(values[1]),
                JournalLineDescription = values[2] as string,
                JournalTransactionDescription = values[3] as string,
                DateOccurred = Convert.ToDateTime(values[4]),
                BusinessEventId = ToInt(values[5])
            };
        }

        private static int ToInt(object value)
        {
            // Null or DBNull becomes 0, so a missing id reads as 0 rather than throwing.
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }

        public IEnumerable<int> GetCardsInOpenInvoices(IAdapterContext context, int accountId, int[] cardIds)
        {
            return GetCardsInOpenBusinessEvents(context, accountId, cardIds, InvoiceBusinessEvent);
        }

        public IEnumerable<int> GetCardsInOpenBills(IAdapterContext context, int accountId, int[] cardIdsInRules)
        {
            return GetCardsInOpenBusinessEvents(context, accountId, cardIdsInRules, BillBusinessEvent);
        }

        private static IEnumerable<int> GetCardsInOpenBusinessEvents(IAdapterContext context, int accountId,
            int[] cardIds, string businessEventType)
        {
            // Returns each given card id that has at least one event of the type on the account
            // with BalanceDue above zero, and leaves out ids with no such event. Distinct removes
            // repeats that come from a card's several events and from separate blocks.
            var cards = new List<int>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in cardIds.Split(blockSize))
                {
                    DynamicQuery query = new QueryFactory().BusinessEvent
                        .Where(BusinessEventFields.Type == businessEventType)
                        .AndWhere(BusinessEventFields.AccountId == accountId)
                        .AndWhere(BusinessEventFields.BalanceDue > 0)
                        .AndWhere(BusinessEventFields.CardId == currentBlock)
                        .Select(BusinessEventFields.CardId);

                    cards.AddRange(adapter.FetchQuery(query).Select(row => ToInt(row[0])));
                }
            }

            return cards.Distinct().ToList();
        }

        public IEnumerable<int> GetProposedTransactionsBasedOnRules(IAdapterContext context, int accountId,
            IBankFeedRule rule)
        {
            // The cast requires the rule to be a BankFeedRuleEntity; any other implementation
            // throws InvalidCastException.
            var ruleEntity = (BankFeedRuleEntity)rule;

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                IEnumerable<BankFeedRuleConditionEntity> conditions = ruleEntity.BankFeedRuleConditions;
                // Conditions already loaded on the entity are used as they are; only when none are
                // loaded are they fetched, and then conditions with a null CriteriaValue are
                // skipped.
                if (!conditions.Any())
                {
                    conditions = adapter.FetchQueryEntity(new QueryFactory().BankFeedRuleCondition
                        .Where(BankFeedRuleConditionFields.BankFeedRuleId == ruleEntity.RecordId)
                        .AndWhere(BankFeedRuleConditionFields.CriteriaValue.IsNotNull()));
                }

                // Income rules consider only positive amounts and other rule types only negative
                // ones, so a zero amount never qualifies.
                var query = BankTransactionQuery(accountId, FeedTransactionStatus.Unmatched)
                    .AndWhere(ruleEntity.RuleType == BankFeedRuleType.IncomeType
                        ? BankFeedTransactionFields.Amount > 0
                        : BankFeedTransactionFields.Amount < 0);

                var descriptionDisplayField = new Expression(BankFeedTransactionFields.Description, ExOp.Add, string.Empty);
                // Each condition is added with AndWhere, so a transaction must satisfy every
                // condition. Within one condition it suffices to meet the predicate WithCondition
                // returns or any of the four it receives by ref. With no conditions, every
                // unmatched transaction of the right sign is proposed.
                foreach (BankFeedRuleConditionEntity condition in conditions)
                {
                    IPredicate descriptionDisplayPredicate = new PredicateExpression();
                    IPredicate descriptionPredicate = new PredicateExpression();
                    IPredicate amountFieldPredicate = new PredicateExpression();
                    IPredicate amountDisplayPredicate = new PredicateExpression();
                    IPredicate textFieldPredicate = WithCondition(condition, new PredicateExpression(),
                        descriptionDisplayField, BankFeedTransactionFields.Description, BankFeedTransactionFields.Amount,
                        ref descriptionDisplayPredicate, ref descriptionPredicate, ref amountFieldPredicate,
                        ref amountDisplayPredicate, condition.CriteriaMatch);

                    query.AndWhere(textFieldPredicate.Or(descriptionDisplayPredicate).Or(descriptionPredicate)
                        .Or(amountFieldPredicate).Or(amountDisplayPredicate));
                }

                // The query runs only here, after all conditions are added; ids come in fetch
                // order.
                return adapter.FetchQueryEntity(query).Select(t => t.RecordId).ToList();
            }
        }

        public IEnumerable<IMatchBankTransactionWithAllocatableBusinessEvent> GetAllocatableBusinessEvents(
            IAdapterContext context, int[] unmatchedIds)
        {
            // Open invoices and bills of every account are loaded once and searched in memory for
            // each transaction.
            List<BusinessEventEntity> openEvents = GetOpenBusinessEvents(context).Cast<BusinessEventEntity>().ToList();
            var allocatable = new List<IMatchBankTransactionWithAllocatableBusinessEvent>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in unmatchedIds.Split(blockSize))
                {
                    var query = new QueryFactory().BankFeedTransaction
                        .Where(BankFeedTransactionFields.RecordId == currentBlock);

                    foreach (BankFeedTransactionEntity transaction in adapter.FetchQueryEntity(query))
                    {
                        // A positive amount looks for invoices and a zero or negative one for
                        // bills, each by BalanceDue equal to the absolute amount: a transaction of
                        // -120.00 pairs with every open bill due 120.00. Every equal event is
                        // listed, so one transaction may get several pairs and one event may pair
                        // with several transactions.
                        string businessEventType = transaction.Amount > 0 ? InvoiceBusinessEvent : BillBusinessEvent;
                        allocatable.AddRange(openEvents
                            .Where(e => e.Type == businessEventType && e.BalanceDue == Math.Abs(transaction.Amount))
                            .Select(e => new MatchBankTransactionWithAllocatableBusinessEvent
                            {
                                BankFeedTransactionId = transaction.RecordId,
                                BusinessEventId = e.RecordId
                            }));
                    }
                }
            }

            return allocatable;
        }

        public IEnumerable<IOpenBusinessEvent> GetOpenBusinessEvents(IAdapterContext context)
        {
            // Invoices and bills with a balance due above zero, across every account.
            var query = new QueryFactory().BusinessEvent
                .Where(BusinessEventFields.Type.In(InvoiceBusinessEvent, BillBusinessEvent))
                .AndWhere(BusinessEventFields.BalanceDue > 0);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchQueryEntity(query);
            }
        }

        public IEnumerable<IMatchBankFeedTransactionsWithTransferEvents> GetMatchBankTransactionsWithTransferEvents(
            IAdapterContext context, IBankFeedsMatchTransactionWithTransferEventsFilter filter)
        {
            // Transfer lines come from UnmatchedJournalLineQuery only, so unlike
            // FetchUnmatchedJournalLines no reconciled-date or date-range test applies to them;
            // the filter's dates limit the bank transactions alone.
            DynamicQuery query = UnmatchedJournalLineQuery(filter.AccountId)
                .AndWhere(BusinessEventFields.Type == TransferBusinessEvent)
                .Select(JournalLineFields.RecordId, JournalLineFields.Amount,
                    JournalTransactionFields.DateOccurred, BusinessEventFields.RecordId);

            List<object[]> transferLines;
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                transferLines = adapter.FetchQuery(query);
            }

            var matches = new List<IMatchBankFeedTransactionsWithTransferEvents>();
            foreach (BankFeedTransactionEntity transaction in FetchBankTransactionLines(context, filter.AccountId,
                         filter.StartDate, filter.EndDate, FeedTransactionStatus.Unmatched))
            {
                // A pair needs the same amount and the same calendar day, with time ignored.
                // Nothing is claimed, so a line may pair with several transactions and a
                // transaction with several lines.
                matches.AddRange(transferLines
                    .Where(line => Convert.ToDecimal(line[1]) == transaction.Amount &&
                                   Convert.ToDateTime(line[2]).Date == transaction.Date.Date)
                    .Select(line => new MatchBankFeedTransactionsWithTransferEvents
                    {
                        BankFeedTransactionId = transaction.RecordId,
                        BusinessEventId = ToInt(line[3]),
                        JournalLineId = ToInt(line[0])
                    }));
            }

            return matches;
        }

        public IEnumerable<IInvoiceNumbersFromPayment> GetInvoiceNumbersFromPayment(IAdapterContext context,
            int[] paymentEventIds)
        {
            var payments = new List<BusinessEventEntity>();
            var invoiceNumbers = new Dictionary<int, string>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                foreach (int[] currentBlock in paymentEventIds.Split(blockSize))
                {
                    // Only ids of payment events are kept, with their child business event lines
                    // prefetched; any other id gives no result entry.
                    var query = new QueryFactory().BusinessEvent
                        .WithPath(BusinessEventEntity.PrefetchPathBusinessEventLinesUsingParent)
                        .Where(BusinessEventFields.RecordId == currentBlock)
                        .AndWhere(BusinessEventFields.Type == PaymentBusinessEvent);
                    payments.AddRange(adapter.FetchQueryEntity(query));
                }

                // Distinct ids of the events the payment lines point to; lines with no
                // BusinessEventId are ignored.
                int[] paidIds = payments.SelectMany(p => p.BusinessEventLinesUsingParent)
                    .Where(l => l.BusinessEventId.HasValue).Select(l => l.BusinessEventId.Value).Distinct().ToArray();
                foreach (int[] currentBlock in paidIds.Split(blockSize))
                {
                    var query = new QueryFactory().BusinessEvent.Where(BusinessEventFields.RecordId == currentBlock);
                    foreach (BusinessEventEntity paid in adapter.FetchQueryEntity(query))
                    {
                        // Each paid event's Description is the text returned as its invoice
                        // number.
                        invoiceNumbers[paid.RecordId] = paid.Description;
                    }
                }
            }

            // One entry per payment found, with invoice numbers in line order. A line whose event
            // was not found is dropped, and two lines on the same event give its number twice.
            return payments.Select(p => new InvoiceNumbersFromPayment
            {
                PaymentEventId = p.RecordId,
                InvoiceNumbers = p.BusinessEventLinesUsingParent
                    .Where(l => l.BusinessEventId.HasValue && invoiceNumbers.ContainsKey(l.BusinessEventId.Value))
                    .Select(l => invoiceNumbers[l.BusinessEventId.Value]).ToList()
            }).ToList<IInvoiceNumbersFromPayment>();
        }
    }
}
