/*
 * Read-write bank contract adding a code and a name to a business object.
 */
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBank : IBusinessObject
    {
        string Code { get; set; }

        string Name { get; set; }
    }
}
