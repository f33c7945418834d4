/*
 * Records a dismissed record suggestion: the feed transaction, the business event that was
 * suggested, and when it was dismissed. It has no relations or prefetch paths, and it implements
 * only IBusinessObject.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedRecordSuggestionDismissalEntity : EntityBase2, IBusinessObject
    {
        public BankFeedRecordSuggestionDismissalEntity() : base("BankFeedTransactionId", "BusinessEventId", "DismissedAtUtc")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedTransactionId { get { return GetValue<int>("BankFeedTransactionId"); } set { SetValue("BankFeedTransactionId", value); } }
        public int BusinessEventId { get { return GetValue<int>("BusinessEventId"); } set { SetValue("BusinessEventId", value); } }
        /// <summary>
        /// The field is named for UTC, but nothing here converts or checks the kind of the value
        /// that is assigned.
        /// </summary>
        public DateTime DismissedAtUtc { get { return GetValue<DateTime>("DismissedAtUtc"); } set { SetValue("DismissedAtUtc", value); } }
    }
}
