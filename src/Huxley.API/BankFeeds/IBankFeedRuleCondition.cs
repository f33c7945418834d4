/*
 * One rule condition: the field to test, how to match it, and the value to match against.
 */
namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedRuleCondition
    {
        BankFeedRuleCriteriaField CriteriaField { get; }

        BankFeedRuleCriteriaMatch CriteriaMatch { get; }

        string CriteriaValue { get; }
    }
}
