/*
 * Hands out a new typed EntityQuery for an entity set on every property read, so queries built
 * from separate reads never share state. Create starts an untyped DynamicQuery for results that
 * are not a single entity type.
 */
using SD.LLBLGen.Pro.QuerySpec;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses
{
    public class QueryFactory
    {
        /// <summary>
        /// Each property is a getter rather than a cached field, so reading Bank twice gives two
        /// independent queries that can be filtered differently.
        /// </summary>
        public EntityQuery<BankEntity> Bank { get { return new EntityQuery<BankEntity>(); } }
        public EntityQuery<BankFeedAccountEntity> BankFeedAccount { get { return new EntityQuery<BankFeedAccountEntity>(); } }
        public EntityQuery<BankFeedEventEntity> BankFeedEvent { get { return new EntityQuery<BankFeedEventEntity>(); } }
        public EntityQuery<BankFeedTransactionEntity> BankFeedTransaction { get { return new EntityQuery<BankFeedTransactionEntity>(); } }
        public EntityQuery<BankFeedImportInformationEntity> BankFeedImportInformation { get { return new EntityQuery<BankFeedImportInformationEntity>(); } }
        public EntityQuery<BankFeedJournalLineEntity> BankFeedJournalLine { get { return new EntityQuery<BankFeedJournalLineEntity>(); } }
        public EntityQuery<BankFeedRuleEntity> BankFeedRule { get { return new EntityQuery<BankFeedRuleEntity>(); } }
        public EntityQuery<BankFeedRuleAccountEntity> BankFeedRuleAccount { get { return new EntityQuery<BankFeedRuleAccountEntity>(); } }
        public EntityQuery<BankFeedRuleAllocationEntity> BankFeedRuleAllocation { get { return new EntityQuery<BankFeedRuleAllocationEntity>(); } }
        public EntityQuery<BankFeedRuleConditionEntity> BankFeedRuleCondition { get { return new EntityQuery<BankFeedRuleConditionEntity>(); } }
        public EntityQuery<JournalLineEntity> JournalLine { get { return new EntityQuery<JournalLineEntity>(); } }
        public EntityQuery<BusinessEventEntity> BusinessEvent { get { return new EntityQuery<BusinessEventEntity>(); } }
        public EntityQuery<CardEntity> Card { get { return new EntityQuery<CardEntity>(); } }

        /// <summary>
        /// Unlike the typed properties, this method returns a query with no entity type fixed.
        /// </summary>
        public DynamicQuery Create()
        {
            return new DynamicQuery();
        }
    }
}
