using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Bank Feed Interface
    /// </summary>
    public interface IBankFeedsRepository
    {
        /// <summary>
        /// Gets new bank item
        /// </summary>
        ISAPIBankFeedEvent GetNewBankFeedEvent();

        /// <summary>
        /// Gets new bank transaction
        /// </summary>
        ISAPIBankFeedTransaction GetNewBankFeedTransaction();

        /// <summary>
        /// Gets new bank journal line
        /// </summary>
        ISAPIBankFeedJournalLine GetNewBankFeedJournalLine();

        /// <summary>Gets a new bank feed import information.</summary>
        ISAPIBankFeedImportInformation GetNewBankFeedImportInformation();

        /// <summary>
        /// Add Bank journal Lines
        /// </summary>
        void AddBankFeedJournalLines(IAdapterContext context, IList<IBankFeedJournalLine> bankFeedJournalLines);

        /// <summary>
        /// Remove Bank journal Lines
        /// </summary>
        void DeleteBankFeedJournalLines(IAdapterContext context, IList<IBankFeedJournalLine> bankFeedJournalLines);

        /// <summary>
        /// Adds a bank feed event with bank feed transactions
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedEvents">The bank feed events.</param>
        void AddBankFeedEventWithTransactions(IAdapterContext context, IList<ISAPIBankFeedEvent> bankFeedEvents);

        /// <summary>
        /// Adds a new bank feed import information.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedImportInformations">The bank feed Import Information.</param>
        void AddBankFeedImportInformation(IAdapterContext context, IList<ISAPIBankFeedImportInformation> bankFeedImportInformations);

        /// <summary>
        /// Gets all unmatched bank feed transactions
        /// </summary>
        IEnumerable<ISAPIBankFeedTransaction> GetUnmatchedBankFeedTransactions(IAdapterContext context);

        /// <summary>
        /// Gets the bank feed transaction by translator transaction ids.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="translatorIds">The translator ids.</param>
        string[] GetBankFeedTransactionByTranslatorTransactionIds(IAdapterContext context, string[] translatorIds);

        /// <summary>
        /// Gets existing bank feed transaction by transaction details.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="transactionDetails">A set of transaction details containing a description, a date and a transaction amount</param>
        /// <param name="accountId">The account identifier.</param>
        /// <returns>Existing bank feed transactions</returns>
        IEnumerable<IExistingBankFeedTransaction> GetExistingBankFeedTransactions(
            IAdapterContext context,
            Tuple<string, DateTime, decimal>[] transactionDetails,
            int? accountId);

        /// <summary>
        /// Gets all bank feed transactions
        /// </summary>
        IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactions(IAdapterContext context, int[] bankFeedTransactionIds);

        /// <summary>Gets the bank feed transactions in the date range.</summary>
        /// <param name="context">The context.</param>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="accountId">The account identifier.</param>
        IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactionsInDateRange(IAdapterContext context, DateTime? startDate, DateTime? endDate, int accountId);

        /// <summary>
        /// Updates the status of bank feed transactions.
        /// </summary>
        void UpdateBankFeedTransactionLinesStatus(IAdapterContext context,
                                                  int[] bankFeedTransactionIds,
                                                  FeedTransactionStatus feedTransactionStatus);

        /// <summary>
        /// Update bank Feed Transaction notes 
        /// </summary>
        void UpdateBankFeedTransactionNote(IAdapterContext context, int bankFeedTransactionId, string note);

        /// <summary>
        /// Check whether bank feed account has any bank transaction associated.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedAccountIds">The bank feed account identifiers.</param>
        /// <param name="feedTransactionStatus">The feed transaction status.</param>
        int[] HasBankTransaction(IAdapterContext context, int[] bankFeedAccountIds, FeedTransactionStatus? feedTransactionStatus);

        /// <summary>Gets the item by line IDs.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedJournalLineIds">The bank feed journal line ids.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLines(IAdapterContext context, int[] bankFeedJournalLineIds);

        /// <summary>
        /// Gets the bank feed journal line by journal line ids
        /// </summary>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLineByJournalLineIds(IAdapterContext context, int[] journalLineIds);

        /// <summary> Gets bank feed journal lines.</summary>
        /// <param name="context">The context.</param>
        /// <param name="filter">The filter.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLines(IAdapterContext context, IBankFeedsMatchTransactionFilter filter);

        /// <summary>Gets the bank feed journal lines.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedId">The bank feed identifier.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedId(IAdapterContext context, int bankFeedId);

        /// <summary>Gets the BankFeedJournalLines by list of bankFeedId.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedIds">The bank feed identifier collection.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedIds(IAdapterContext context, int[] bankFeedIds);

        /// <summary>Gets bank feed journal lines by approved bank transactions.</summary>
        /// <param name="context">The context.</param>
        /// <param name="accountId">The account identifier.</param>
        /// <param name="bankFeedTransactionIdAndBusinessEventIds">The bank feed transaction id and business event id set.</param>
        IEnumerable<IBankFeedJournalLine> GetApprovedBankTransactionLines(IAdapterContext context, int accountId, Tuple<int, int>[] bankFeedTransactionIdAndBusinessEventIds);

        /// <summary>Gets the bank feed journal lines journal transactions with journal line.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedJournalLineIds">The bank feed journal line ids.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesWithJournalLineAndJournalTransaction(IAdapterContext context, int[] bankFeedJournalLineIds);

        /// <summary>Gets the bank feed information by identifier.</summary>
        /// <param name="context">The context.</param>
        /// <param name="accountId">The account identifier.</param>
        IEnumerable<IBankFeedImportInformation> GetBankFeedImportInformationByAccountId(IAdapterContext context, int accountId);

        /// <summary>
        /// Get Bank Feed Transaction by BankFeedEventId
        /// </summary>
        IEnumerable<IBankFeedTransactionLine> GetBankFeedImportTransactionsByBankFeedEventId(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Gets the bank Feed Event By Bank Feed Event Id
        /// </summary>
        ISAPIBankFeedEvent GetBankFeedEventByBankFeedEventId(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Checks whether the BankFeedEvent with the specified ID exists or not.
        /// </summary>
        bool CheckBankFeedEventIsExist(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Gets a list of bank feed journal lines created by automatching
        /// </summary>
        /// <param name="context">Adapter Context</param>
        /// <param name="bankFeedTransactionIds">Bank Feed transaction Ids</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesCreatedByAutoMatching(IAdapterContext context, int[] bankFeedTransactionIds);

        /// <summary>
        /// Deletes the bank feed transactions by the specified BankFeedEvent ID.
        /// </summary>
        void DeleteBankFeedTransactions(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Deletes the bank feed import infor by the specified BankFeedEvent ID.
        /// </summary>
        void DeleteBankFeedImportInformation(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Deletes the bank feed event by the specified ID.
        /// </summary>
        void DeleteBankFeedEvent(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Gets bank feed journal lines by the matched bank feed transactions.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedTransactionIds">The bank feed transaction identifier.</param>
        IEnumerable<IBankFeedJournalLine> GetBankFeedJournalLinesByBankFeedTransactionIds(IAdapterContext context, int[] bankFeedTransactionIds);

        /// <summary>Gets the bank feed transactions only with date by journal lines.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedTransactionIds">The bank feed transaction identifier.</param>
        IEnumerable<ISAPIBankFeedTransaction> GetBankFeedTransactionsOnlyWithDateByJournaline(IAdapterContext context, int[] bankFeedTransactionIds);

        /// <summary>
        /// Gets the Bank Feed Transaction ID and Date By BankFeedEventId
        /// </summary>
        IEnumerable<ISAPIBankFeedTransaction> GetBankFeedImportTransactionIdAndDateByBankFeedEventId(IAdapterContext context, int bankFeedEventId);

        /// <summary>
        /// Saves the bank feed journal line matching type
        /// </summary>
        void UpdateBankFeedJournalLineMatchingType(IAdapterContext context, int bankFeedTransactionId, int matchingType);

        /// <summary>
        /// Upserts the bank feed record suggestion dismissal pairs.
        /// </summary>
        void UpsertRecordSuggestionDismissals(IAdapterContext context, IList<IBankFeedRecordSuggestionDismissalPair> dismissals);

        /// <summary>
        /// Upserts the bank feed category  suggestion dismissal pair.
        /// </summary>
        void UpsertCategorySuggestionDismissal(IAdapterContext context, IBankFeedCategorySuggestionDismissalPair dismissal);

        /// <summary>
        /// Gets the existing category suggestion dismissal pairs.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedTransactionIds">The bank feed transaction identifiers.</param>
        IList<IBankFeedCategorySuggestionDismissalPair> GetCategorySuggestionDismissals(IAdapterContext context, IList<int> bankFeedTransactionIds);

        /// <summary>
        /// Gets the existing record suggestion dismissal pairs.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedTransactionIds">The bank feed transaction identifiers.</param>
        IList<IBankFeedRecordSuggestionDismissalPair> GetRecordSuggestionDismissals(IAdapterContext context, IList<int> bankFeedTransactionIds);
    }
}
