/*
 * Match result pairing a feed transaction with one business event id.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IMatchBankTransactionWithAllocatableBusinessEvent
    {
        int BankFeedTransactionId { get; }

        int BusinessEventId { get; }
    }
}
