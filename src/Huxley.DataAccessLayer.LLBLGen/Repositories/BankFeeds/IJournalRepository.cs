using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.Domain.LLBLGen.API;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Journal Repository
    /// </summary>
    public interface IJournalRepository
    {
        /// <summary>Gets the journal lines with journal transaction.</summary>
        /// <param name="context">The context.</param>
        /// <param name="accountId">The account id.</param>
        /// <param name="journalLineIds">The journal line ids.</param>
        IEnumerable<ISAPIJournalLine> GetActiveJournalLinesWithJournalTransaction(IAdapterContext context, int accountId, int[] journalLineIds);

        /// <summary>
        /// Gets a list of reconciled combined journal lines for the specified combined journal line IDs.
        /// </summary>
        /// <param name="context">Adapter Context</param>
        IEnumerable<ISAPIJournalLine> GetReconciledJournalLines(IAdapterContext context, int[] journalLineIds);

        /// <summary>
        /// Perform cleared from reconciliation on journal line.
        /// </summary>
        void ClearedForReconciliation(IAdapterContext context, int[] journalLineIds, bool isCleared);

        /// <summary>
        /// Gets lookup dictionary of latest journal line ids indexed by business event ids.
        /// </summary>
        /// <param name="context">Adapter Context</param>
        /// <param name="accountId">bank account id</param>
        /// <param name="businessEventIdAndbankTransactionIsCreditItems">A collections of business event id by if the bank transaction is credit.</param>
        IDictionary<int, int> GetJournalLinesByBusinessEventIds(IAdapterContext context, int accountId, Tuple<int, bool>[] businessEventIdAndbankTransactionIsCreditItems);
    }
}
