/*
 * Maps a business event row to typed properties, with optional card, account and creating-rule
 * references held as nullable ints. Its lines are reached through the OneToMany relation keyed on
 * BusinessEventLine.Parent. They can be read as a collection from this entity, or loaded together
 * with the event through the prefetch path.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BusinessEventEntity : EntityBase2, IBusinessObject, IOpenBusinessEvent
    {
        /// <summary>
        /// BfcreationRuleId is spelled the same way here, in its property and in
        /// BusinessEventFields; all three strings must stay identical for the field to resolve.
        /// </summary>
        public BusinessEventEntity() : base("Type", "CardId", "AccountId", "Description", "Memo", "DateOccurred", "Amount", "BalanceDue", "BfcreationRuleId")
        {
        }

        public static BusinessEventRelations Relations { get { return new BusinessEventRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBusinessEventLinesUsingParent { get { return new PrefetchPathElement2(Relations.BusinessEventLineEntityUsingParent, typeof(BusinessEventLineEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public string Type { get { return GetValue<string>("Type"); } set { SetValue("Type", value); } }
        /// <summary>
        /// CardId, AccountId and BfcreationRuleId are nullable, so an event may carry none of these
        /// references.
        /// </summary>
        public int? CardId { get { return GetValue<int?>("CardId"); } set { SetValue("CardId", value); } }
        public int? AccountId { get { return GetValue<int?>("AccountId"); } set { SetValue("AccountId", value); } }
        public string Description { get { return GetValue<string>("Description"); } set { SetValue("Description", value); } }
        public string Memo { get { return GetValue<string>("Memo"); } set { SetValue("Memo", value); } }
        public DateTime DateOccurred { get { return GetValue<DateTime>("DateOccurred"); } set { SetValue("DateOccurred", value); } }
        public decimal Amount { get { return GetValue<decimal>("Amount"); } set { SetValue("Amount", value); } }
        /// <summary>
        /// Amount and BalanceDue are stored separately; nothing in this class derives one from the
        /// other.
        /// </summary>
        public decimal BalanceDue { get { return GetValue<decimal>("BalanceDue"); } set { SetValue("BalanceDue", value); } }
        public int? BfcreationRuleId { get { return GetValue<int?>("BfcreationRuleId"); } set { SetValue("BfcreationRuleId", value); } }

        public EntityCollection<BusinessEventLineEntity> BusinessEventLinesUsingParent { get { return GetRelatedCollection<BusinessEventLineEntity>(Relations.BusinessEventLineEntityUsingParent); } }
    }
}
