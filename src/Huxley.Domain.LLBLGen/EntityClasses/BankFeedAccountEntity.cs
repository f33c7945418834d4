/*
 * Links a translator account id to an optional bank and ledger account, and records an optional
 * closing balance and its date. Scalar fields go by name through EntityBase2. Bank and Account go
 * through the relation objects from Relations, and the two static prefetch paths use those same
 * relations so that a fetch can load the bank or the account alongside.
 */
using System;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses
{
    public class BankFeedAccountEntity : EntityBase2, ISAPIBankFeedAccount, IBankFeedAccount
    {
        public BankFeedAccountEntity() : base("BankId", "AccountId", "TranslatorAccountId", "ClosingBalance", "ClosingBalanceDate")
        {
        }

        /// <summary>
        /// Returns a new relations object on every access, so each prefetch path and related-entity
        /// property builds its own.
        /// </summary>
        public static BankFeedAccountRelations Relations { get { return new BankFeedAccountRelations(); } }
        public static IPrefetchPathElement2 PrefetchPathBank { get { return new PrefetchPathElement2(Relations.BankEntityUsingBankId, typeof(BankEntity)); } }
        public static IPrefetchPathElement2 PrefetchPathAccount { get { return new PrefetchPathElement2(Relations.AccountEntityUsingAccountId, typeof(AccountEntity)); } }

        public int Id { get { return RecordId; } }
        public int RecordId { get { return GetValue<int>("RecordId"); } }
        /// <summary>
        /// BankId and AccountId are nullable, so either link can be left unset; Program sets both
        /// before adding.
        /// </summary>
        public int? BankId { get { return GetValue<int?>("BankId"); } set { SetValue("BankId", value); } }
        public int? AccountId { get { return GetValue<int?>("AccountId"); } set { SetValue("AccountId", value); } }
        public string TranslatorAccountId { get { return GetValue<string>("TranslatorAccountId"); } set { SetValue("TranslatorAccountId", value); } }
        public decimal? ClosingBalance { get { return GetValue<decimal?>("ClosingBalance"); } set { SetValue("ClosingBalance", value); } }
        public DateTime? ClosingBalanceDate { get { return GetValue<DateTime?>("ClosingBalanceDate"); } set { SetValue("ClosingBalanceDate", value); } }

        /// <summary>
        /// Bank and Account read and write through the relation on BankId and AccountId
        /// respectively.
        /// </summary>
        public BankEntity Bank { get { return GetRelatedEntity<BankEntity>(Relations.BankEntityUsingBankId); } set { SetRelatedEntity(Relations.BankEntityUsingBankId, value); } }
        public AccountEntity Account { get { return GetRelatedEntity<AccountEntity>(Relations.AccountEntityUsingAccountId); } set { SetRelatedEntity(Relations.AccountEntityUsingAccountId, value); } }
    }
}
