/*
 * Rule contract exposing only a read-only name.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedRule : IBusinessObject
    {
        string Name { get; }
    }
}
