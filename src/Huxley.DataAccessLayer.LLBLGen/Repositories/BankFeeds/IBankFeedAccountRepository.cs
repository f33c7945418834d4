using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Bank Feed Account Repository
    /// </summary>
    public interface IBankFeedAccountRepository
    {
        /// <summary>Gets the new item.</summary>
        ISAPIBankFeedAccount GetNewBankFeedAccount();

        /// <summary>Gets the bank feed accounts with their bank.</summary>
        IEnumerable<IBankFeedAccount> GetBankFeedAccountWithBank(IAdapterContext context);

        /// <summary>Gets the item by account ids.</summary>
        /// <param name="context">The adapter context.</param>
        /// <param name="accountIds">The account ids.</param>
        IEnumerable<IBankFeedAccount> GetBankFeedAccountsByAccountIds(IAdapterContext context, int[] accountIds);

        /// <summary>Queues the bank feed accounts for saving.</summary>
        /// <param name="context">The adapter context.</param>
        /// <param name="items">The items.</param>
        void AssociateBankFeedWithAccount(IAdapterContext context, IEnumerable<IBankFeedAccount> items);

        /// <summary>
        /// Gets Bank feed account by translator id
        /// </summary>
        IEnumerable<ISAPIBankFeedAccount> GetBankFeedAccountsByTranslatorAccountId(IAdapterContext context, string[] translatorAccountIds);

        /// <summary>
        /// Gets bank feed account by ids
        /// </summary>
        IEnumerable<ISAPIBankFeedAccount> GetBankFeedAccountsByBankFeedAccountId(IAdapterContext context, int[] bankFeedAccountIds);

        /// <summary>
        /// Adds bank feed account
        /// </summary>
        void AddBankFeedAccount(IAdapterContext adapterContext, ISAPIBankFeedAccount bankFeedAccount);

        /// <summary>
        /// Checks if BankFeedAccounts exist with the specifed accountId
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="accountId">The account identifier.</param>
        bool HasBankFeedAccount(IAdapterContext context, int accountId);

        /// <summary>Deletes the bank feed with account.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedAccountIds">Bank feed account ids.</param>
        void DeleteBankFeedWithAccount(IAdapterContext context, int[] bankFeedAccountIds);

        /// <summary>
        /// Checks if has unassociated account with bank feed transactions
        /// </summary>
        bool HasUnassociatedAccountWithBankFeedTransaction(IAdapterContext context);

        /// <summary>
        /// Retrieves the most recent closing balance for the specified account's bank feed accounts.
        /// </summary>
        /// <param name="context">The adapter context.</param>
        /// <param name="accountId">The account identifier.</param>
        Tuple<DateTime?, decimal?> GetLatestClosingBalance(IAdapterContext context, int accountId);

        /// <summary>Change BankFeedEvents which belong to the Imported bankFeedAccount to the onboarding one then remove the imported one.</summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedAccountOnOnboarding">The bankFeedAccountOnOnboarding.</param>
        /// <param name="bankFeedAccountOnImport">The bankFeedAccountOnImport.</param>
        void MergeAccountsCreatedOnImportAndOnOnboarding(IAdapterContext context, ISAPIBankFeedAccount bankFeedAccountOnOnboarding, ISAPIBankFeedAccount bankFeedAccountOnImport);
    }
}
