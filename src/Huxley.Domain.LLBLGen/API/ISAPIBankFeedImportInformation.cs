/*
 * Import record linking a feed event id and a user id; the event entity itself can also be set.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedImportInformation : IBusinessObject
    {
        int BankFeedEventId { get; set; }

        int UserId { get; set; }

        BankFeedEventEntity BankFeedEvent { get; set; }
    }
}
