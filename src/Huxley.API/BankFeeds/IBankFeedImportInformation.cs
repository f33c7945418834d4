/*
 * Business object contract exposing a read-only bank feed event id.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedImportInformation : IBusinessObject
    {
        int BankFeedEventId { get; }
    }
}
