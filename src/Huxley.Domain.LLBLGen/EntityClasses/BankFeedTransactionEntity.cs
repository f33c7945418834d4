/*
 * Represents one bank feed transaction as typed properties over named fields. It is tied to the
 * feed event it belongs to through BankFeedEventId. The same relation from
 * BankFeedTransactionRelations serves two purposes: the prefetch path loads the event with the
 * transaction, and the BankFeedEvent property reads or attaches it.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedTransactionEntity : EntityBase2, ISAPIBankFeedTransaction, IBankFeedTransactionLine, IExistingBankFeedTransaction
    {
        /// <summary>
        /// Each accessor below reads a name from this list, or RecordId, which is not listed and
        /// has no setter.
        /// </summary>
        public BankFeedTransactionEntity() : base("BankFeedEventId", "TranslatorTransactionId", "Date", "Amount", "Description", "TextField", "Status", "Note")
        {
        }

        public static BankFeedTransactionRelations Relations { get { return new BankFeedTransactionRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedEvent { get { return new PrefetchPathElement2(Relations.BankFeedEventEntityUsingBankFeedEventId, typeof(BankFeedEventEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedEventId { get { return GetValue<int>("BankFeedEventId"); } set { SetValue("BankFeedEventId", value); } }
        public string TranslatorTransactionId { get { return GetValue<string>("TranslatorTransactionId"); } set { SetValue("TranslatorTransactionId", value); } }
        public DateTime Date { get { return GetValue<DateTime>("Date"); } set { SetValue("Date", value); } }
        public decimal Amount { get { return GetValue<decimal>("Amount"); } set { SetValue("Amount", value); } }
        public string Description { get { return GetValue<string>("Description"); } set { SetValue("Description", value); } }
        public string TextField { get { return GetValue<string>("TextField"); } set { SetValue("TextField", value); } }
        /// <summary>
        /// Status is stored as a plain int here, unlike the enum-typed Status on
        /// JournalTransactionEntity.
        /// </summary>
        public int Status { get { return GetValue<int>("Status"); } set { SetValue("Status", value); } }
        public string Note { get { return GetValue<string>("Note"); } set { SetValue("Note", value); } }

        /// <summary>
        /// The getter and the setter both go through the ManyToOne relation that pairs
        /// BankFeedEvent.RecordId with this entity's BankFeedEventId.
        /// </summary>
        public BankFeedEventEntity BankFeedEvent { get { return GetRelatedEntity<BankFeedEventEntity>(Relations.BankFeedEventEntityUsingBankFeedEventId); } set { SetRelatedEntity(Relations.BankFeedEventEntityUsingBankFeedEventId, value); } }
    }
}
