/*
 * Read-only contract that exposes only the id of a business event.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IOpenBusinessEvent
    {
        int Id { get; }
    }
}
