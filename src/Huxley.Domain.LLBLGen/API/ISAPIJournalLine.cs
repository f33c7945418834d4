/*
 * Journal line contract that adds no member beyond Id.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIJournalLine : IBusinessObject
    {
    }
}
