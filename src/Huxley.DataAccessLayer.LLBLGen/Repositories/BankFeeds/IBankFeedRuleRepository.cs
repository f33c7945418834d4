using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Bank Feed Rule Repository
    /// </summary>
    public interface IBankFeedRuleRepository
    {
        /// <summary>Gets all rules.</summary>
        /// <param name="context">The context.</param>
        IEnumerable<ISAPIBankFeedRule> GetAllRulesWithAccounts(IAdapterContext context);

        /// <summary>Gets the rule by identifier with accounts.</summary>
        /// <param name="context">The context.</param>
        /// <param name="ruleIds">The ruleIds.</param>
        IEnumerable<IBankFeedRule> GetRuleByIdWithAccountsAllocationsConditions(IAdapterContext context, int[] ruleIds);

        /// <summary>
        /// Saves the bank feed rule.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="bankFeedRule">The bank feed rule.</param>
        void SaveBankFeedRule(IAdapterContext context, IBankFeedRule bankFeedRule);

        /// <summary>
        /// Gets the item by name.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="ruleName">Name of the rule.</param>
        /// <returns>The item that matches the specified name; otherwise returns null if the match isn't found.</returns>
        IBankFeedRule GetItemByName(IAdapterContext context, string ruleName);

        /// <summary>
        /// Has Reference To Category
        /// </summary>
        bool HasReferencedToCategory(IAdapterContext context, int categoryId);

        /// <summary>
        /// Remove Category Id
        /// </summary>
        void RemoveCategoryReferenced(IAdapterContext context, int categoryId);

        /// <summary>
        /// Has  Referenced To Job
        /// </summary>
        bool HasReferencedToJob(IAdapterContext context, int jobId);

        /// <summary>
        /// Remove Job Id
        /// </summary>
        void RemoveJobReferenced(IAdapterContext context, int jobId);

        /// <summary>
        /// Check whether rule has any bank accounts associated. 
        /// </summary>
        int[] HasBankAccount(IAdapterContext context, int[] bankFeedAccountIds);

        /// <summary>Deletes the rules by ids.</summary>
        void DeleteRules(IAdapterContext context, int[] ruleIds);

        /// <summary>
        /// Gets the Business Event Id with the Rule Id.
        /// </summary>
        IEnumerable<int> GetBusinessEventWithRuleId(IAdapterContext context, int ruleId);
    }
}
