/*
 * Feed event record tying a feed account and a Feed or Import type to its transactions, which are
 * held in an LLBLGen entity collection that callers add to.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedEvent : IBusinessObject
    {
        int BankFeedAccountId { get; set; }

        BankFeedEventType Type { get; set; }

        EntityCollection<BankFeedTransactionEntity> BankFeedTransactions { get; }
    }
}
