using System.Collections.Generic;
using VALNEVIK.Huxley.Domain.LLBLGen.API;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    /// <summary>
    /// Bank repository
    /// </summary>
    public interface IBankRepository
    {
        /// <summary>
        /// Gets item by code
        /// </summary>
        IEnumerable<ISAPIBank> GetBankByCode(IAdapterContext context, string[] codes);

        /// <summary>
        /// Gets item by name
        /// </summary>
        IEnumerable<ISAPIBank> GetBankByName(IAdapterContext context, string[] names);

        /// <summary>
        /// Adds bank
        /// </summary>
        void AddBank(IAdapterContext context, ISAPIBank bank);

        /// <summary>
        /// Gets new item
        /// </summary>
        ISAPIBank GetNewBank();
    }
}
