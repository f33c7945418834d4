/*
 * Maps a user that has a writable Name besides its read-only RecordId; UserRelations links a user
 * to the bank feed import records carrying its id.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class UserEntity : EntityBase2, IBusinessObject
    {
        public UserEntity() : base("Name")
        {
        }

        public static UserRelations Relations { get { return new UserRelations(); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public string Name { get { return GetValue<string>("Name"); } set { SetValue("Name", value); } }
    }
}
