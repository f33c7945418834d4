/*
 * Declares the data-access operations used to match bank feed transaction lines against journal
 * lines, open business events, transfer events and matching rules. Every method takes an
 * IAdapterContext first, so the caller chooses the context each query runs in. The two rule
 * methods take an existing list of matches and return a list, so one rule's output can be passed
 * into the next.
 */
using System;
using System.Collections.Generic;

using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;

using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;


namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public interface IMatchTransactionRepository
    {
        IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionByDateAndAmountRule(IAdapterContext context, IBankFeedsMatchTransactionFilter filter, IList<IMatchBankTransactionsWithJournalLines> matchedResult);

        /// <summary>
        /// The date-range flag is optional and defaults to false, so callers can pass only the
        /// first three arguments.
        /// </summary>
        IList<IMatchBankTransactionsWithJournalLines> GetMatchTransactionBySettlementIdRule(IAdapterContext context, IBankFeedsMatchTransactionFilter filter, IList<IMatchBankTransactionsWithJournalLines> matchedResult, bool shouldFilterByDateRange = false);

        /// <summary>
        /// Unlike the two unmatched-line methods below, this one narrows lines by a filter and an
        /// explicit FeedTransactionStatus.
        /// </summary>
        IEnumerable<IBankFeedTransactionLine> GetBankTransactionLines(IAdapterContext context, IBankFeedsMatchTransactionFilter filter, FeedTransactionStatus status);

        IEnumerable<IBankFeedTransactionLine> GetAllUnmatchedBankTransactionLines(IAdapterContext context);

        IEnumerable<IBankFeedTransactionLine> GetAllUnmatchedBankTransactionLinesByDate(IAdapterContext context, DateTime startDate, DateTime endDate);

        IEnumerable<IBankFeedMatchJournalLine> GetUnmatchedJournalLines(IAdapterContext context, IBankFeedsMatchTransactionFilter filter);

        /// <summary>
        /// Looks up journal lines by an array of ids rather than by a filter.
        /// </summary>
        IEnumerable<IBankFeedMatchJournalLine> GetMatchedJournalLines(IAdapterContext context, int[] matchedIds);

        IEnumerable<BankFeedRuleEntity> GetMatchingRules(IAdapterContext context, int accountId);

        IEnumerable<BankFeedRuleEntity> GetMatchingRulesForAllTransactions(IAdapterContext context, int accountId);

        IEnumerable<int> GetCardsInOpenInvoices(IAdapterContext context, int accountId, int[] cardIds);

        IEnumerable<int> GetCardsInOpenBills(IAdapterContext context, int accountId, int[] cardIdsInRules);

        IEnumerable<BankFeedRuleEntity> GetAllMatchRules(IAdapterContext context, int[] ruleIds);

        /// <summary>
        /// Takes a single rule and an account id and returns only integers.
        /// </summary>
        IEnumerable<int> GetProposedTransactionsBasedOnRules(IAdapterContext context, int accountId, IBankFeedRule rule);

        IEnumerable<IMatchBankTransactionWithAllocatableBusinessEvent> GetAllocatableBusinessEvents(IAdapterContext context, int[] unmatchedIds);

        IEnumerable<IOpenBusinessEvent> GetOpenBusinessEvents(IAdapterContext context);

        IEnumerable< IMatchBankFeedTransactionsWithTransferEvents> GetMatchBankTransactionsWithTransferEvents(IAdapterContext context, IBankFeedsMatchTransactionWithTransferEventsFilter filter);
        /// <summary>
        /// Takes an array of payment event ids.
        /// </summary>
        IEnumerable<IInvoiceNumbersFromPayment> GetInvoiceNumbersFromPayment(IAdapterContext context, int[] paymentEventIds);

        IEnumerable<CardEntity> GetContacts(IAdapterContext context);
    }
}
