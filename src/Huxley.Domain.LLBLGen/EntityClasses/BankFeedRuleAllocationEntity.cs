/*
 * One allocation line of a rule, identified by BankFeedRuleId and LineNumber. Each line has an
 * optional account and an optional job id. Only the account has a relation and prefetch path;
 * JobId is a bare value.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleAllocationEntity : EntityBase2, IBusinessObject
    {
        public BankFeedRuleAllocationEntity() : base("BankFeedRuleId", "LineNumber", "AccountId", "JobId")
        {
        }

        public static BankFeedRuleAllocationRelations Relations { get { return new BankFeedRuleAllocationRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathAccount { get { return new PrefetchPathElement2(Relations.AccountEntityUsingAccountId, typeof(AccountEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedRuleId { get { return GetValue<int>("BankFeedRuleId"); } set { SetValue("BankFeedRuleId", value); } }
        /// <summary>
        /// A plain int; nothing in this class keeps LineNumber unique within a rule.
        /// </summary>
        public int LineNumber { get { return GetValue<int>("LineNumber"); } set { SetValue("LineNumber", value); } }
        /// <summary>
        /// AccountId and JobId are both nullable, so a line may carry either one, both or neither.
        /// </summary>
        public int? AccountId { get { return GetValue<int?>("AccountId"); } set { SetValue("AccountId", value); } }
        public int? JobId { get { return GetValue<int?>("JobId"); } set { SetValue("JobId", value); } }

        public AccountEntity Account { get { return GetRelatedEntity<AccountEntity>(Relations.AccountEntityUsingAccountId); } set { SetRelatedEntity(Relations.AccountEntityUsingAccountId, value); } }
    }
}
