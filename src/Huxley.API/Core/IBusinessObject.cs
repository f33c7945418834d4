/*
 * Root contract: every business object exposes a read-only integer Id.
 */
namespace VALNEVIK.Huxley.API.Core
{
    public interface IBusinessObject
    {
        int Id { get; }
    }
}
