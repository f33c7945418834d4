/*
 * Enumerations for feed transactions, events and rules; unnumbered members take the next integer
 * after the member before them.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public enum FeedTransactionStatus
    {
        /// <summary>
        /// Program stores this value as 0 in the int Status field.
        /// </summary>
        Unmatched = 0,
        Matched
    }

    public enum BankFeedEventType
    {
        Feed,
        Import
    }

    public enum BankFeedRuleType
    {
        IncomeType,
        ExpenseType
    }

    public enum BankFeedRuleCriteriaField
    {
        TextField,
        Amount
    }

    public enum BankFeedRuleCriteriaMatch
    {
        Contains,
        BeginsWith,
        EndsWith
    }
}
