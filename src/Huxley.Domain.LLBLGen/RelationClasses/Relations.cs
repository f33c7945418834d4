/*
 * Describes how entities join, with each property returning a new EntityRelation. A relation is
 * made of a relation type, the name of the property on the starting entity, and a field pair with
 * the primary key first and the foreign key second. Entity classes use these relations to read
 * related objects and build prefetch paths, and queries can use them for joins.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses
{
    /// <summary>
    /// Both are ManyToOne from the account side: each account row points at one Bank row and one
    /// Account row.
    /// </summary>
    public class BankFeedAccountRelations
    {
        public EntityRelation BankEntityUsingBankId { get { return new EntityRelation(RelationType.ManyToOne, "Bank", BankFields.RecordId, BankFeedAccountFields.BankId); } }
        public EntityRelation AccountEntityUsingAccountId { get { return new EntityRelation(RelationType.ManyToOne, "Account", AccountFields.RecordId, BankFeedAccountFields.AccountId); } }
    }

    /// <summary>
    /// An event sits between an account and its transactions, ManyToOne up to the account and
    /// OneToMany down to BankFeedTransactions.
    /// </summary>
    public class BankFeedEventRelations
    {
        public EntityRelation BankFeedAccountEntityUsingBankFeedAccountId { get { return new EntityRelation(RelationType.ManyToOne, "BankFeedAccount", BankFeedAccountFields.RecordId, BankFeedEventFields.BankFeedAccountId); } }
        public EntityRelation BankFeedTransactionEntityUsingBankFeedEventId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedTransactions", BankFeedEventFields.RecordId, BankFeedTransactionFields.BankFeedEventId); } }
    }

    /// <summary>
    /// This is the reverse of BankFeedEventRelations.BankFeedTransactionEntityUsingBankFeedEventId:
    /// both pair the same two fields, and only the direction and mapped name differ.
    /// </summary>
    public class BankFeedTransactionRelations
    {
        public EntityRelation BankFeedEventEntityUsingBankFeedEventId { get { return new EntityRelation(RelationType.ManyToOne, "BankFeedEvent", BankFeedEventFields.RecordId, BankFeedTransactionFields.BankFeedEventId); } }
    }

    /// <summary>
    /// Import information refers to both an event and a user; UserRelations holds the matching
    /// OneToMany from the user side.
    /// </summary>
    public class BankFeedImportInformationRelations
    {
        public EntityRelation BankFeedEventEntityUsingBankFeedEventId { get { return new EntityRelation(RelationType.ManyToOne, "BankFeedEvent", BankFeedEventFields.RecordId, BankFeedImportInformationFields.BankFeedEventId); } }
        public EntityRelation UserEntityUsingUserId { get { return new EntityRelation(RelationType.ManyToOne, "User", UserFields.RecordId, BankFeedImportInformationFields.UserId); } }
    }

    /// <summary>
    /// Both relations start on the link row and reach one transaction and one journal line, so
    /// joining through it pairs the two sides.
    /// </summary>
    public class BankFeedJournalLineRelations
    {
        public EntityRelation BankFeedTransactionEntityUsingBankFeedTransactionId { get { return new EntityRelation(RelationType.ManyToOne, "BankFeedTransaction", BankFeedTransactionFields.RecordId, BankFeedJournalLineFields.BankFeedTransactionId); } }
        public EntityRelation JournalLineEntityUsingJournalLineId { get { return new EntityRelation(RelationType.ManyToOne, "JournalLine", JournalLineFields.RecordId, BankFeedJournalLineFields.JournalLineId); } }
    }

    /// <summary>
    /// The mapped names here are the names of the three collection properties on
    /// BankFeedRuleEntity.
    /// </summary>
    public class BankFeedRuleRelations
    {
        public EntityRelation BankFeedRuleAccountEntityUsingBankFeedRuleId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedRuleAccounts", BankFeedRuleFields.RecordId, BankFeedRuleAccountFields.BankFeedRuleId); } }
        public EntityRelation BankFeedRuleAllocationEntityUsingBankFeedRuleId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedRuleAllocations", BankFeedRuleFields.RecordId, BankFeedRuleAllocationFields.BankFeedRuleId); } }
        public EntityRelation BankFeedRuleConditionEntityUsingBankFeedRuleId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedRuleConditions", BankFeedRuleFields.RecordId, BankFeedRuleConditionFields.BankFeedRuleId); } }
    }

    public class BankFeedRuleAccountRelations
    {
        public EntityRelation AccountEntityUsingAccountId { get { return new EntityRelation(RelationType.ManyToOne, "Account", AccountFields.RecordId, BankFeedRuleAccountFields.AccountId); } }
    }

    public class BankFeedRuleAllocationRelations
    {
        public EntityRelation AccountEntityUsingAccountId { get { return new EntityRelation(RelationType.ManyToOne, "Account", AccountFields.RecordId, BankFeedRuleAllocationFields.AccountId); } }
    }

    /// <summary>
    /// A journal line points up to its transaction and down to any BankFeedJournalLines rows that
    /// link it to bank feed transactions.
    /// </summary>
    public class JournalLineRelations
    {
        public EntityRelation JournalTransactionEntityUsingJournalTransactionRecordId { get { return new EntityRelation(RelationType.ManyToOne, "JournalTransaction", JournalTransactionFields.RecordId, JournalLineFields.JournalTransactionRecordId); } }
        public EntityRelation BankFeedJournalLineEntityUsingJournalLineId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedJournalLines", JournalLineFields.RecordId, BankFeedJournalLineFields.JournalLineId); } }
    }

    /// <summary>
    /// BusinessEventId is nullable on JournalTransactionEntity, so a transaction may have no event
    /// on the far side of this relation.
    /// </summary>
    public class JournalTransactionRelations
    {
        public EntityRelation BusinessEventEntityUsingBusinessEventId { get { return new EntityRelation(RelationType.ManyToOne, "BusinessEvent", BusinessEventFields.RecordId, JournalTransactionFields.BusinessEventId); } }
    }

    /// <summary>
    /// The mapped name equals BusinessEventEntity's property BusinessEventLinesUsingParent, and the
    /// foreign key is Parent, not BusinessEventId.
    /// </summary>
    public class BusinessEventRelations
    {
        public EntityRelation BusinessEventLineEntityUsingParent { get { return new EntityRelation(RelationType.OneToMany, "BusinessEventLinesUsingParent", BusinessEventFields.RecordId, BusinessEventLineFields.Parent); } }
    }

    public class UserRelations
    {
        public EntityRelation BankFeedImportInformationEntityUsingUserId { get { return new EntityRelation(RelationType.OneToMany, "BankFeedImportInformations", UserFields.RecordId, BankFeedImportInformationFields.UserId); } }
    }
}
