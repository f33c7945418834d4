/*
 * Import record tying a feed event to a user. Both ids are plain fields read by name, and each one
 * also has a related entity property and a static prefetch path built from a new relations object.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    /// <summary>
    /// One settable BankFeedEventId satisfies both the read-write ISAPI contract and the read-only
    /// IBankFeedImportInformation.
    /// </summary>
    public class BankFeedImportInformationEntity : EntityBase2, ISAPIBankFeedImportInformation, IBankFeedImportInformation
    {
        public BankFeedImportInformationEntity() : base("BankFeedEventId", "UserId")
        {
        }

        public static BankFeedImportInformationRelations Relations { get { return new BankFeedImportInformationRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBankFeedEvent { get { return new PrefetchPathElement2(Relations.BankFeedEventEntityUsingBankFeedEventId, typeof(BankFeedEventEntity)); } }
        /// <summary>
        /// Prefetch path that loads the user through the relation on UserId.
        /// </summary>
        public static IPrefetchPathElement2 PrefetchPathUser { get { return new PrefetchPathElement2(Relations.UserEntityUsingUserId, typeof(UserEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        public int BankFeedEventId { get { return GetValue<int>("BankFeedEventId"); } set { SetValue("BankFeedEventId", value); } }
        public int UserId { get { return GetValue<int>("UserId"); } set { SetValue("UserId", value); } }

        /// <summary>
        /// The event can be set through this relation or through BankFeedEventId directly.
        /// </summary>
        public BankFeedEventEntity BankFeedEvent { get { return GetRelatedEntity<BankFeedEventEntity>(Relations.BankFeedEventEntityUsingBankFeedEventId); } set { SetRelatedEntity(Relations.BankFeedEventEntityUsingBankFeedEventId, value); } }
        public UserEntity User { get { return GetRelatedEntity<UserEntity>(Relations.UserEntityUsingUserId); } set { SetRelatedEntity(Relations.UserEntityUsingUserId, value); } }
    }
}
