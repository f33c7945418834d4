/*
 * Looks up banks by code or by name, and creates and queues new banks. Lookups open a
 * HuxleyAdapter on the context's connection and query the values one block at a time, using the
 * adapter's ParameterBlockSize. Each block's results are appended to one list. Saving a bank is
 * only queued on the context's UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.DatabaseSpecific;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using SD.LLBLGen.Pro.QuerySpec.Adapter;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using SD.LLBLGen.Pro.QuerySpec;
using VALNEVIK.Huxley.Utilities.Collections;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public class BankRepository : IBankRepository
    {
        public IEnumerable<ISAPIBank> GetBankByCode(IAdapterContext context, string[] codes)
        {
            var banks = new List<ISAPIBank>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                var codeBlocks = codes.Split(blockSize);

                foreach (var codesBlock in codeBlocks)
                {
                    // Comparing Code with the block matches any code in it; since each block is
                    // queried separately, the order of the results follows the blocks.
                    var query = new QueryFactory().Bank.Where(BankFields.Code == codesBlock);
                    banks.AddRange(adapter.FetchQueryEntity(query));
                }
            }

            return banks;
        }

        public IEnumerable<ISAPIBank> GetBankByName(IAdapterContext context, string[] names)
        {
            var banks = new List<ISAPIBank>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                int blockSize = adapter.ParameterBlockSize;
                var nameBlocks = names.Split(blockSize);

                foreach (var nameBlock in nameBlocks)
                {
                    var query = new QueryFactory().Bank.Where(BankFields.Name == nameBlock);
                    banks.AddRange(adapter.FetchQueryEntity(query));
                }
            }

            return banks;
        }

        /// <summary>
        /// Queued only; the bank is written when the caller commits the context's UnitOfWork.
        /// </summary>
        public void AddBank(IAdapterContext context, ISAPIBank bank)
        {
            context.UnitOfWork.AddForSave(bank);
        }

        public ISAPIBank GetNewBank()
        {
            // Returns a new, unsaved BankEntity, typed as ISAPIBank, that callers fill in before
            // passing it to AddBank.
            return new BankEntity();
        }
    }
}
