/*
 * Feed event entity holding its feed account id and an event type. It reaches its parent account
 * through a relation and prefetch path, and its transactions through a related collection. Scalars
 * go by name through EntityBase2, and Id mirrors RecordId with no setter.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedEventEntity : EntityBase2, ISAPIBankFeedEvent
    {
        public BankFeedEventEntity() : base("BankFeedAccountId", "Type")
        {
        }

        public static BankFeedEventRelations Relations { get { return new BankFeedEventRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedAccount { get { return new PrefetchPathElement2(Relations.BankFeedAccountEntityUsingBankFeedAccountId, typeof(BankFeedAccountEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedAccountId { get { return GetValue<int>("BankFeedAccountId"); } set { SetValue("BankFeedAccountId", value); } }
        /// <summary>
        /// The type is stored as the BankFeedEventType enum, so Feed is 0 and Import is 1.
        /// </summary>
        public BankFeedEventType Type { get { return GetValue<BankFeedEventType>("Type"); } set { SetValue("Type", value); } }

        public BankFeedAccountEntity BankFeedAccount { get { return GetRelatedEntity<BankFeedAccountEntity>(Relations.BankFeedAccountEntityUsingBankFeedAccountId); } set { SetRelatedEntity(Relations.BankFeedAccountEntityUsingBankFeedAccountId, value); } }
        /// <summary>
        /// Child transactions reached through the relation on BankFeedEventId. The property has no
        /// setter, so callers add to the collection it returns, which is how Program builds an
        /// import before saving the event and its rows in one unit of work.
        /// </summary>
        public EntityCollection<BankFeedTransactionEntity> BankFeedTransactions { get { return GetRelatedCollection<BankFeedTransactionEntity>(Relations.BankFeedTransactionEntityUsingBankFeedEventId); } }
    }
}
