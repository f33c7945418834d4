/*
 * Match result giving one feed transaction and the ids of its journal lines.
 */
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IMatchBankTransactionsWithJournalLines
    {
        int BankFeedTransactionId { get; }

        IList<int> JournalLineIds { get; }
    }
}
