/*
 * Read-only view of a candidate journal line: its id, amount, line and transaction descriptions,
 * date and business event.
 */
using System;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedMatchJournalLine
    {
        int JournalLineId { get; }

        decimal Amount { get; }

        string JournalLineDescription { get; }

        string JournalTransactionDescription { get; }

        DateTime DateOccurred { get; }

        int BusinessEventId { get; }
    }
}
