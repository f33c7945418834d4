/*
 * Match result joining a feed transaction to a business event and a journal line.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IMatchBankFeedTransactionsWithTransferEvents
    {
        int BankFeedTransactionId { get; }

        int BusinessEventId { get; }

        int JournalLineId { get; }
    }
}
