/*
 * Journal transaction states: Active is 0 and Reversed is 1.
 */
namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public enum TransactionStatuses
    {
        Active,
        Reversed
    }
}
