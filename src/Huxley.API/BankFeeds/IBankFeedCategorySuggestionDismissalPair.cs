/*
 * Pair linking a bank feed transaction id with an account id.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedCategorySuggestionDismissalPair
    {
        int BankFeedTransactionId { get; set; }

        int AccountId { get; set; }
    }
}
