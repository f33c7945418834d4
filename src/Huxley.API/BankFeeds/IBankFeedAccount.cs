/*
 * Bank feed account contract exposing its nullable, settable ledger account id.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedAccount : IBusinessObject
    {
        int? AccountId { get; set; }
    }
}
