/*
 * Links a rule to an account by id. Only the account has a relation and prefetch path, so the rule
 * is reached only through the plain BankFeedRuleId.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRuleAccountEntity : EntityBase2, IBusinessObject
    {
        public BankFeedRuleAccountEntity() : base("BankFeedRuleId", "AccountId")
        {
        }

        /// <summary>
        /// Returns a new relations object on every access.
        /// </summary>
        public static BankFeedRuleAccountRelations Relations { get { return new BankFeedRuleAccountRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathAccount { get { return new PrefetchPathElement2(Relations.AccountEntityUsingAccountId, typeof(AccountEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedRuleId { get { return GetValue<int>("BankFeedRuleId"); } set { SetValue("BankFeedRuleId", value); } }
        /// <summary>
        /// Non-nullable here, unlike the nullable AccountId on allocation lines, so every rule
        /// account row carries an account id.
        /// </summary>
        public int AccountId { get { return GetValue<int>("AccountId"); } set { SetValue("AccountId", value); } }

        public AccountEntity Account { get { return GetRelatedEntity<AccountEntity>(Relations.AccountEntityUsingAccountId); } set { SetRelatedEntity(Relations.AccountEntityUsingAccountId, value); } }
    }
}
