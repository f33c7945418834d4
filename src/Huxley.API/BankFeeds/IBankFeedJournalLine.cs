/*
 * Business object linking one bank feed transaction id to one journal line id.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedJournalLine : IBusinessObject
    {
        int BankFeedTransactionId { get; set; }

        int JournalLineId { get; set; }
    }
}
