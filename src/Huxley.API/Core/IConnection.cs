/*
 * Read-only connection string, which AdapterContextFactory copies into each context.
 */
namespace VALNEVIK.Huxley.API.Core
{
    public interface IConnection
    {
        string ConnectionString { get; }
    }
}
