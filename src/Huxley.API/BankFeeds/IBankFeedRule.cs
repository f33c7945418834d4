/*
 * Business object contract for a rule that exposes only its name.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedRule : IBusinessObject
    {
        string Name { get; }
    }
}
