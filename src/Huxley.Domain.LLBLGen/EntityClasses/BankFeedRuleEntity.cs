/*
 * Maps one bank feed rule row to typed properties, reading and writing each column through the
 * base class by the same field name the constructor registers. The rule's accounts, allocations
 * and conditions are reached through relations from BankFeedRuleRelations. They are available as
 * collections read on demand, and as prefetch paths that let a fetch load them together with the
 * rule.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleEntity : EntityBase2, ISAPIBankFeedRule, IBankFeedRule
    {
        /// <summary>
        /// The names passed here must match the strings used in the property accessors below.
        /// RecordId is not in this list and has no setter, so this class never writes the key.
        /// </summary>
        public BankFeedRuleEntity() : base("Name", "RuleType", "IsActive", "ApplyToAllAccounts", "Priority", "CategoryId")
        {
        }

        /// <summary>
        /// Each read builds a new relations object, so callers never share one relation instance.
        /// </summary>
        public static BankFeedRuleRelations Relations { get { return new BankFeedRuleRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedRuleAccounts { get { return new PrefetchPathElement2(Relations.BankFeedRuleAccountEntityUsingBankFeedRuleId, typeof(BankFeedRuleAccountEntity)); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedRuleAllocations { get { return new PrefetchPathElement2(Relations.BankFeedRuleAllocationEntityUsingBankFeedRuleId, typeof(BankFeedRuleAllocationEntity)); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedRuleConditions { get { return new PrefetchPathElement2(Relations.BankFeedRuleConditionEntityUsingBankFeedRuleId, typeof(BankFeedRuleConditionEntity)); } }

        /// <summary>
        /// Id is another name for RecordId; both read the same field.
        /// </summary>
        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }
        public BankFeedRuleType RuleType { get { return GetValue<BankFeedRuleType>("RuleType"); } set { SetValue("RuleType", value); } }
        public bool IsActive { get { return GetValue<bool>("IsActive"); } set { SetValue("IsActive", value); } }
        public bool ApplyToAllAccounts { get { return GetValue<bool>("ApplyToAllAccounts"); } set { SetValue("ApplyToAllAccounts", value); } }
        public int Priority { get { return GetValue<int>("Priority"); } set { SetValue("Priority", value); } }
        public int? CategoryId { get { return GetValue<int?>("CategoryId"); } set { SetValue("CategoryId", value); } }

        public EntityCollection<BankFeedRuleAccountEntity> BankFeedRuleAccounts { get { return GetRelatedCollection<BankFeedRuleAccountEntity>(Relations.BankFeedRuleAccountEntityUsingBankFeedRuleId); } }
        public EntityCollection<BankFeedRuleAllocationEntity> BankFeedRuleAllocations { get { return GetRelatedCollection<BankFeedRuleAllocationEntity>(Relations.BankFeedRuleAllocationEntityUsingBankFeedRuleId); } }
        public EntityCollection<BankFeedRuleConditionEntity> BankFeedRuleConditions { get { return GetRelatedCollection<BankFeedRuleConditionEntity>(Relations.BankFeedRuleConditionEntityUsingBankFeedRuleId); } }
    }
}
