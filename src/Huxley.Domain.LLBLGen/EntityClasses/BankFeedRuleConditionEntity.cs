/*
 * One condition of a rule: which field to test, how to match it, and the value to match against.
 * It has setters for storage and is exposed read-only through IBankFeedRuleCondition. Fields are
 * read and written by name through EntityBase2.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleConditionEntity : EntityBase2, IBusinessObject, IBankFeedRuleCondition
    {
        public BankFeedRuleConditionEntity() : base("BankFeedRuleId", "CriteriaField", "CriteriaMatch", "CriteriaValue")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedRuleId { get { return GetValue<int>("BankFeedRuleId"); } set { SetValue("BankFeedRuleId", value); } }
        /// <summary>
        /// Stored as enums: TextField is 0 and Amount is 1, and Contains, BeginsWith and EndsWith
        /// are 0, 1 and 2.
        /// </summary>
        public BankFeedRuleCriteriaField CriteriaField { get { return GetValue<BankFeedRuleCriteriaField>("CriteriaField"); } set { SetValue("CriteriaField", value); } }
        public BankFeedRuleCriteriaMatch CriteriaMatch { get { return GetValue<BankFeedRuleCriteriaMatch>("CriteriaMatch"); } set { SetValue("CriteriaMatch", value); } }
        /// <summary>
        /// Kept as a string even when CriteriaField is Amount, so a number is compared in text
        /// form.
        /// </summary>
        public string CriteriaValue { get { return GetValue<string>("CriteriaValue"); } set { SetValue("CriteriaValue", value); } }
    }
}
