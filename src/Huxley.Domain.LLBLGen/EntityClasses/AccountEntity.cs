/*
 * Ledger account entity with a Name field. Fields are read and written by name through
 * EntityBase2, and Id has no setter because it mirrors the stored RecordId.
 */
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class AccountEntity : EntityBase2, IBusinessObject
    {
        public AccountEntity() : base("Name")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }
    }
}
