/*
 * Read-write link from a feed transaction to a journal line, with an integer matching type.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedJournalLine : IBusinessObject
    {
        int BankFeedTransactionId { get; set; }

        int JournalLineId { get; set; }

        int MatchingType { get; set; }
    }
}
