/*
 * Supplies field descriptors for query predicates, sorts and relations, with one static class per
 * entity and one property per column described. Every property constructs a new EntityField2 from
 * a field name and an entity name. Callers therefore get a separate object each time and can alias
 * or change it without affecting other queries. The entity name must equal the name the entity is
 * known by, and the field name must equal the string used in its accessor. RelationClasses builds
 * every relation from these properties.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses
{
    /// <summary>
    /// Bank is the parent of BankFeedAccount: BankFeedAccountRelations pairs RecordId here with
    /// BankFeedAccountFields.BankId.
    /// </summary>
    public static class BankFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "Bank"); } }
        public static EntityField2 Code { get { return new EntityField2("Code", "Bank"); } }
        public static EntityField2 Name { get { return new EntityField2("Name", "Bank"); } }
    }

    /// <summary>
    /// BankId and AccountId are the two foreign keys BankFeedAccountRelations uses;
    /// TranslatorAccountId and ClosingBalanceDate are plain columns that no relation uses.
    /// </summary>
    public static class BankFeedAccountFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedAccount"); } }
        public static EntityField2 BankId { get { return new EntityField2("BankId", "BankFeedAccount"); } }
        public static EntityField2 AccountId { get { return new EntityField2("AccountId", "BankFeedAccount"); } }
        public static EntityField2 TranslatorAccountId { get { return new EntityField2("TranslatorAccountId", "BankFeedAccount"); } }
        public static EntityField2 ClosingBalanceDate { get { return new EntityField2("ClosingBalanceDate", "BankFeedAccount"); } }
    }

    /// <summary>
    /// BankFeedAccountId links an event to its account, and RecordId is the key that transactions
    /// point back to through BankFeedTransactionFields.BankFeedEventId.
    /// </summary>
    public static class BankFeedEventFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedEvent"); } }
        public static EntityField2 BankFeedAccountId { get { return new EntityField2("BankFeedAccountId", "BankFeedEvent"); } }
        public static EntityField2 Type { get { return new EntityField2("Type", "BankFeedEvent"); } }
    }

    /// <summary>
    /// RecordId is the target of BankFeedJournalLineFields.BankFeedTransactionId, and
    /// BankFeedEventId is the key toward the owning event.
    /// </summary>
    public static class BankFeedTransactionFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedTransaction"); } }
        public static EntityField2 BankFeedEventId { get { return new EntityField2("BankFeedEventId", "BankFeedTransaction"); } }
        public static EntityField2 TranslatorTransactionId { get { return new EntityField2("TranslatorTransactionId", "BankFeedTransaction"); } }
        public static EntityField2 Date { get { return new EntityField2("Date", "BankFeedTransaction"); } }
        public static EntityField2 Amount { get { return new EntityField2("Amount", "BankFeedTransaction"); } }
        public static EntityField2 Description { get { return new EntityField2("Description", "BankFeedTransaction"); } }
        public static EntityField2 TextField { get { return new EntityField2("TextField", "BankFeedTransaction"); } }
        public static EntityField2 Status { get { return new EntityField2("Status", "BankFeedTransaction"); } }
    }

    /// <summary>
    /// This class has no RecordId descriptor; import information is joined only through
    /// BankFeedEventId and UserId, the two keys BankFeedImportInformationRelations uses.
    /// </summary>
    public static class BankFeedImportInformationFields
    {
        public static EntityField2 BankFeedEventId { get { return new EntityField2("BankFeedEventId", "BankFeedImportInformation"); } }
        public static EntityField2 UserId { get { return new EntityField2("UserId", "BankFeedImportInformation"); } }
    }

    /// <summary>
    /// Each of the two foreign keys here is the many side of a relation in
    /// BankFeedJournalLineRelations, so a row links one bank feed transaction to one journal line.
    /// </summary>
    public static class BankFeedJournalLineFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedJournalLine"); } }
        public static EntityField2 BankFeedTransactionId { get { return new EntityField2("BankFeedTransactionId", "BankFeedJournalLine"); } }
        public static EntityField2 JournalLineId { get { return new EntityField2("JournalLineId", "BankFeedJournalLine"); } }
    }

    /// <summary>
    /// RecordId is the one side of three OneToMany relations, to rule accounts, allocations and
    /// conditions, each keyed by a BankFeedRuleId column on the child.
    /// </summary>
    public static class BankFeedRuleFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedRule"); } }
        public static EntityField2 Name { get { return new EntityField2("Name", "BankFeedRule"); } }
        public static EntityField2 RuleType { get { return new EntityField2("RuleType", "BankFeedRule"); } }
        public static EntityField2 IsActive { get { return new EntityField2("IsActive", "BankFeedRule"); } }
        public static EntityField2 ApplyToAllAccounts { get { return new EntityField2("ApplyToAllAccounts", "BankFeedRule"); } }
        public static EntityField2 Priority { get { return new EntityField2("Priority", "BankFeedRule"); } }
        public static EntityField2 CategoryId { get { return new EntityField2("CategoryId", "BankFeedRule"); } }
    }

    /// <summary>
    /// BankFeedRuleId ties an account entry to its rule and AccountId ties it to an account;
    /// BankFeedRuleEntity.BankFeedRuleAccounts collects these entries for a rule.
    /// </summary>
    public static class BankFeedRuleAccountFields
    {
        public static EntityField2 BankFeedRuleId { get { return new EntityField2("BankFeedRuleId", "BankFeedRuleAccount"); } }
        public static EntityField2 AccountId { get { return new EntityField2("AccountId", "BankFeedRuleAccount"); } }
    }

    /// <summary>
    /// LineNumber and JobId are plain columns; only BankFeedRuleId and AccountId take part in
    /// relations.
    /// </summary>
    public static class BankFeedRuleAllocationFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BankFeedRuleAllocation"); } }
        public static EntityField2 BankFeedRuleId { get { return new EntityField2("BankFeedRuleId", "BankFeedRuleAllocation"); } }
        public static EntityField2 LineNumber { get { return new EntityField2("LineNumber", "BankFeedRuleAllocation"); } }
        public static EntityField2 AccountId { get { return new EntityField2("AccountId", "BankFeedRuleAllocation"); } }
        public static EntityField2 JobId { get { return new EntityField2("JobId", "BankFeedRuleAllocation"); } }
    }

    /// <summary>
    /// CriteriaValue is the only non-key column described for conditions.
    /// </summary>
    public static class BankFeedRuleConditionFields
    {
        public static EntityField2 BankFeedRuleId { get { return new EntityField2("BankFeedRuleId", "BankFeedRuleCondition"); } }
        public static EntityField2 CriteriaValue { get { return new EntityField2("CriteriaValue", "BankFeedRuleCondition"); } }
    }

    /// <summary>
    /// Both dismissal classes point at a bank feed transaction by BankFeedTransactionId, yet no
    /// relation in RelationClasses is built on them.
    /// </summary>
    public static class BankFeedRecordSuggestionDismissalFields
    {
        public static EntityField2 BankFeedTransactionId { get { return new EntityField2("BankFeedTransactionId", "BankFeedRecordSuggestionDismissal"); } }
    }

    /// <summary>
    /// This dismissal also carries an AccountId, pairing a transaction with an account.
    /// </summary>
    public static class BankFeedCategorySuggestionDismissalFields
    {
        public static EntityField2 BankFeedTransactionId { get { return new EntityField2("BankFeedTransactionId", "BankFeedCategorySuggestionDismissal"); } }
        public static EntityField2 AccountId { get { return new EntityField2("AccountId", "BankFeedCategorySuggestionDismissal"); } }
    }

    /// <summary>
    /// RecordId is the target of BankFeedJournalLineFields.JournalLineId, and
    /// JournalTransactionRecordId points at the owning JournalTransaction row.
    /// </summary>
    public static class JournalLineFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "JournalLine"); } }
        public static EntityField2 JournalTransactionRecordId { get { return new EntityField2("JournalTransactionRecordId", "JournalLine"); } }
        public static EntityField2 AccountRecordId { get { return new EntityField2("AccountRecordId", "JournalLine"); } }
        public static EntityField2 Amount { get { return new EntityField2("Amount", "JournalLine"); } }
        public static EntityField2 Description { get { return new EntityField2("Description", "JournalLine"); } }
        public static EntityField2 ReconciledDate { get { return new EntityField2("ReconciledDate", "JournalLine"); } }
    }

    /// <summary>
    /// RecordId here is referenced by JournalLineFields.JournalTransactionRecordId, and
    /// BusinessEventId points to the optional business event.
    /// </summary>
    public static class JournalTransactionFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "JournalTransaction"); } }
        public static EntityField2 BusinessEventId { get { return new EntityField2("BusinessEventId", "JournalTransaction"); } }
        public static EntityField2 Status { get { return new EntityField2("Status", "JournalTransaction"); } }
        public static EntityField2 JournalType { get { return new EntityField2("JournalType", "JournalTransaction"); } }
        public static EntityField2 EventIdentifier { get { return new EntityField2("EventIdentifier", "JournalTransaction"); } }
        public static EntityField2 Description { get { return new EntityField2("Description", "JournalTransaction"); } }
        public static EntityField2 DateOccurred { get { return new EntityField2("DateOccurred", "JournalTransaction"); } }
        public static EntityField2 DatePosted { get { return new EntityField2("DatePosted", "JournalTransaction"); } }
    }

    /// <summary>
    /// RecordId is the one side of the relation to business event lines, matched against
    /// BusinessEventLineFields.Parent.
    /// </summary>
    public static class BusinessEventFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "BusinessEvent"); } }
        public static EntityField2 Type { get { return new EntityField2("Type", "BusinessEvent"); } }
        public static EntityField2 CardId { get { return new EntityField2("CardId", "BusinessEvent"); } }
        public static EntityField2 AccountId { get { return new EntityField2("AccountId", "BusinessEvent"); } }
        public static EntityField2 BalanceDue { get { return new EntityField2("BalanceDue", "BusinessEvent"); } }
        public static EntityField2 BfcreationRuleId { get { return new EntityField2("BfcreationRuleId", "BusinessEvent"); } }
    }

    /// <summary>
    /// Parent is the only descriptor for lines and is the key BusinessEventRelations uses to group
    /// them.
    /// </summary>
    public static class BusinessEventLineFields
    {
        public static EntityField2 Parent { get { return new EntityField2("Parent", "BusinessEventLine"); } }
    }

    /// <summary>
    /// Account and User appear here only as relation targets, so each of their classes describes
    /// RecordId alone.
    /// </summary>
    public static class AccountFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "Account"); } }
    }

    public static class UserFields
    {
        public static EntityField2 RecordId { get { return new EntityField2("RecordId", "User"); } }
    }
}
