/*
 * Maps a journal line, one account posting within a journal transaction, to typed properties. The
 * line belongs to its transaction through JournalTransactionRecordId. The same ManyToOne relation
 * drives both the JournalTransaction property and the prefetch path that loads the transaction
 * with the line.
 */
using System;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class JournalLineEntity : EntityBase2, ISAPIJournalLine
    {
        /// <summary>
        /// These names are the field keys the accessors below use, so renaming a column means
        /// changing this list, the accessor and JournalLineFields together.
        /// </summary>
        public JournalLineEntity() : base("JournalTransactionRecordId", "AccountRecordId", "Amount", "Description", "ReconciledDate", "Cleared")
        {
        }

        public static JournalLineRelations Relations { get { return new JournalLineRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathJournalTransaction { get { return new PrefetchPathElement2(Relations.JournalTransactionEntityUsingJournalTransactionRecordId, typeof(JournalTransactionEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int JournalTransactionRecordId { get { return GetValue<int>("JournalTransactionRecordId"); } set { SetValue("JournalTransactionRecordId", value); } }
        public int AccountRecordId { get { return GetValue<int>("AccountRecordId"); } set { SetValue("AccountRecordId", value); } }
        public decimal Amount { get { return GetValue<decimal>("Amount"); } set { SetValue("Amount", value); } }
        public string Description { get { return GetValue<string>("Description"); } set { SetValue("Description", value); } }
        /// <summary>
        /// ReconciledDate is nullable and Cleared is a separate flag; this class does not set
        /// either one from the other.
        /// </summary>
        public DateTime? ReconciledDate { get { return GetValue<DateTime?>("ReconciledDate"); } set { SetValue("ReconciledDate", value); } }
        public bool Cleared { get { return GetValue<bool>("Cleared"); } set { SetValue("Cleared", value); } }

        public JournalTransactionEntity JournalTransaction { get { return GetRelatedEntity<JournalTransactionEntity>(Relations.JournalTransactionEntityUsingJournalTransactionRecordId); } set { SetRelatedEntity(Relations.JournalTransactionEntityUsingJournalTransactionRecordId, value); } }
    }
}
