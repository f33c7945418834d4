/*
 * Bank entity with Code and Name fields, which are read and written by name through EntityBase2.
 * Id has no setter and returns RecordId, so callers cannot assign the key through this class.
 */
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankEntity : EntityBase2, ISAPIBank
    {
        public BankEntity() : base("Code", "Name")
        {
        }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public string Code { get { return GetValue<string>("Code"); } set { SetValue("Code", value); } }
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }
    }
}
