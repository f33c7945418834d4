/*
 * Records a dismissed category suggestion: the feed transaction, the account that was suggested,
 * and when it was dismissed. It has no relations or prefetch paths, and it implements only
 * IBusinessObject even though it has both members of the category dismissal pair interface.
 */
using System;
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedCategorySuggestionDismissalEntity : EntityBase2, IBusinessObject
    {
        public BankFeedCategorySuggestionDismissalEntity() : base("BankFeedTransactionId", "AccountId", "DismissedAtUtc")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedTransactionId { get { return GetValue<int>("BankFeedTransactionId"); } set { SetValue("BankFeedTransactionId", value); } }
        public int AccountId { get { return GetValue<int>("AccountId"); } set { SetValue("AccountId", value); } }
        /// <summary>
        /// The field is named for UTC, but nothing here converts or checks the kind of the value
        /// that is assigned.
        /// </summary>
        public DateTime DismissedAtUtc { get { return GetValue<DateTime>("DismissedAtUtc"); } set { SetValue("DismissedAtUtc", value); } }
    }
}
