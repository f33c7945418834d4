/*
 * Maps a business event line whose Parent field is the key BusinessEventRelations uses to group
 * lines under their event; BusinessEventId is a separate nullable value that none of the relations
 * in RelationClasses uses.
 */
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BusinessEventLineEntity : EntityBase2, IBusinessObject
    {
        public BusinessEventLineEntity() : base("Parent", "BusinessEventId", "Amount")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int Parent { get { return GetValue<int>("Parent"); } set { SetValue("Parent", value); } }
        public int? BusinessEventId { get { return GetValue<int?>("BusinessEventId"); } set { SetValue("BusinessEventId", value); } }
        public decimal Amount { get { return GetValue<decimal>("Amount"); } set { SetValue("Amount", value); } }
    }
}
