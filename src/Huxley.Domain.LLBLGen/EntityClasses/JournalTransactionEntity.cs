/*
 * Maps a journal transaction to typed properties and ties it to an optional business event through
 * the nullable BusinessEventId. The BusinessEvent property and the prefetch path both use the
 * ManyToOne relation from JournalTransactionRelations.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class JournalTransactionEntity : EntityBase2, IBusinessObject
    {
        public JournalTransactionEntity() : base("BusinessEventId", "Status", "JournalType", "EventIdentifier", "Description", "DateOccurred", "DatePosted")
        {
        }

        public static JournalTransactionRelations Relations { get { return new JournalTransactionRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBusinessEvent { get { return new PrefetchPathElement2(Relations.BusinessEventEntityUsingBusinessEventId, typeof(BusinessEventEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int? BusinessEventId { get { return GetValue<int?>("BusinessEventId"); } set { SetValue("BusinessEventId", value); } }
        /// <summary>
        /// Status is read as the TransactionStatuses enum, while JournalType stays a plain int.
        /// </summary>
        public TransactionStatuses Status { get { return GetValue<TransactionStatuses>("Status"); } set { SetValue("Status", value); } }
        public int JournalType { get { return GetValue<int>("JournalType"); } set { SetValue("JournalType", value); } }
        public string EventIdentifier { get { return GetValue<string>("EventIdentifier"); } set { SetValue("EventIdentifier", value); } }
        public string Description { get { return GetValue<string>("Description"); } set { SetValue("Description", value); } }
        /// <summary>
        /// DateOccurred and DatePosted are separate fields, and neither is nullable.
        /// </summary>
        public DateTime DateOccurred { get { return GetValue<DateTime>("DateOccurred"); } set { SetValue("DateOccurred", value); } }
        public DateTime DatePosted { get { return GetValue<DateTime>("DatePosted"); } set { SetValue("DatePosted", value); } }

        /// <summary>
        /// The getter and the setter share one relation, so this property and
        /// PrefetchPathBusinessEvent refer to the same link.
        /// </summary>
        public BusinessEventEntity BusinessEvent { get { return GetRelatedEntity<BusinessEventEntity>(Relations.BusinessEventEntityUsingBusinessEventId); } set { SetRelatedEntity(Relations.BusinessEventEntityUsingBusinessEventId, value); } }
    }
}
