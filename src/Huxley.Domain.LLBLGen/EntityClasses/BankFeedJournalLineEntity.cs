/*
 * Join entity that marks a feed transaction as matched to a journal line, with an integer matching
 * type. Only the journal line side has a relation and prefetch path; the transaction is held as a
 * bare id.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    /// <summary>
    /// Implements both the settable ISAPI contract and IBankFeedJournalLine, and its two shared ids
    /// serve both.
    /// </summary>
    public class BankFeedJournalLineEntity : EntityBase2, ISAPIBankFeedJournalLine, IBankFeedJournalLine
    {
        public BankFeedJournalLineEntity() : base("BankFeedTransactionId", "JournalLineId", "MatchingType")
        {
        }

        public static BankFeedJournalLineRelations Relations { get { return new BankFeedJournalLineRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathJournalLine { get { return new PrefetchPathElement2(Relations.JournalLineEntityUsingJournalLineId, typeof(JournalLineEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedTransactionId { get { return GetValue<int>("BankFeedTransactionId"); } set { SetValue("BankFeedTransactionId", value); } }
        public int JournalLineId { get { return GetValue<int>("JournalLineId"); } set { SetValue("JournalLineId", value); } }
        /// <summary>
        /// MatchingType is stored as a plain int with no enum attached.
        /// </summary>
        public int MatchingType { get { return GetValue<int>("MatchingType"); } set { SetValue("MatchingType", value); } }

        public JournalLineEntity JournalLine { get { return GetRelatedEntity<JournalLineEntity>(Relations.JournalLineEntityUsingJournalLineId); } set { SetRelatedEntity(Relations.JournalLineEntityUsingJournalLineId, value); } }
    }
}
