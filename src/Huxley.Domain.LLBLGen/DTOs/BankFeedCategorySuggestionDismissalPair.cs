/*
 * Settable implementation of IBankFeedCategorySuggestionDismissalPair holding a transaction id and
 * an account id.
 */
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    public class BankFeedCategorySuggestionDismissalPair : IBankFeedCategorySuggestionDismissalPair
    {
        public int BankFeedTransactionId { get; set; }

        public int AccountId { get; set; }
    }
}
