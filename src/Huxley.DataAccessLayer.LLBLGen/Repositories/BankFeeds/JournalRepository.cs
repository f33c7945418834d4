/*
 * Reads and flags journal lines through LLBLGen. Each read method opens a HuxleyAdapter on the
 * context's connection, walks the id array in splits sized by the adapter's ParameterBlockSize,
 * runs one query per split and gathers the results into one list or map. The update method opens
 * no adapter and only queues direct updates on the context's unit of work. Every query keeps only
 * lines whose journal transaction is Active.
 */
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.Utilities.Collections;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public class JournalRepository : IJournalRepository
    {
        #region IJournalRepository Members
        /// <summary>
        /// Returns the given account's lines among journalLineIds whose transaction is Active and
        /// has a BusinessEventId, with each line's JournalTransaction prefetched. The extra inner
        /// join to BusinessEvent also drops lines whose event row is absent.
        /// </summary>
        public IEnumerable<ISAPIJournalLine> GetActiveJournalLinesWithJournalTransaction(IAdapterContext context, Int32 accountId, Int32[] journalLineIds)
        {
            var records = new List<ISAPIJournalLine>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var maxItems = adapter.ParameterBlockSize;
                // Each split becomes an IN list on RecordId, so ParameterBlockSize caps how many
                // values one query sends.
                foreach (var split in journalLineIds.Split(maxItems))
                {
                    var filter = new QueryFactory().JournalLine
                        .WithPath(JournalLineEntity.PrefetchPathJournalTransaction)
                        .From(QueryTarget.InnerJoin(JournalLineEntity.Relations.JournalTransactionEntityUsingJournalTransactionRecordId)
                                         .InnerJoin(JournalTransactionEntity.Relations.BusinessEventEntityUsingBusinessEventId))
                        .Where(JournalLineFields.AccountRecordId == accountId)
                        .AndWhere(JournalLineFields.RecordId == split)
                        .AndWhere(JournalTransactionFields.BusinessEventId.IsNotNull())
                        .AndWhere(JournalTransactionFields.Status == TransactionStatuses.Active);
                    // Results are appended split by split, so nothing is deduplicated across
                    // splits.
                    records.AddRange(adapter.FetchQueryEntity<JournalLineEntity>(filter));
                }
            }
            return records;
        }

        /// <summary>
        /// Unlike the method above, this one does not filter by account. It returns lines with a
        /// ReconciledDate whose transaction is Active and has a BusinessEventId.
        /// </summary>
        public IEnumerable<ISAPIJournalLine> GetReconciledJournalLines(IAdapterContext context, Int32[] journalLineIds)
        {
            var records = new List<ISAPIJournalLine>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var maxItems = adapter.ParameterBlockSize;
                foreach (var split in journalLineIds.Split(maxItems))
                {
                    var filter = new QueryFactory().JournalLine
                        .From(QueryTarget.InnerJoin(JournalLineEntity.Relations.JournalTransactionEntityUsingJournalTransactionRecordId))
                        .Where(JournalLineFields.RecordId == split)
                        .AndWhere(JournalLineFields.ReconciledDate.IsNotNull())
                        .AndWhere(JournalTransactionFields.BusinessEventId.IsNotNull())
                        .AndWhere(JournalTransactionFields.Status == TransactionStatuses.Active);
                    records.AddRange(adapter.FetchQueryEntity<JournalLineEntity>(filter));
                }
            }

            return records;
        }
        /// <summary>
        /// Sets Cleared to isCleared on every line whose RecordId is in journalLineIds. The split
        /// size is a fixed 200 because no adapter is opened here to supply ParameterBlockSize.
        /// </summary>
        public void ClearedForReconciliation(IAdapterContext context, Int32[] journalLineIds, Boolean isCleared)
        {
            const Int32 maxItems = 200;
            foreach (var split in journalLineIds.Split(maxItems))
            {
                // Only Cleared is assigned on this payload, so only that field is marked changed
                // and written to the matching rows.
                var payload = new JournalLineEntity { Cleared = isCleared };
                var filter = new RelationPredicateBucket(JournalLineFields.RecordId == split);
                // The update is only queued and does not run here; it runs with the rest of the
                // unit of work.
                context.UnitOfWork.AddUpdateEntitiesDirectlyCall(payload, filter);
            }
        }

        /// <summary>
        /// Item1 of each tuple is a business event id and Item2 says whether the bank transaction
        /// is a credit. The method maps each event id to the highest RecordId among the account's
        /// matching lines in Active transactions.
        /// </summary>
        public IDictionary<Int32, Int32> GetJournalLinesByBusinessEventIds(IAdapterContext context, Int32 accountId, Tuple<Int32, Boolean>[] businessEventIdAndbankTransactionIsCreditItems)
        {
            var latestLineIds = new Dictionary<Int32, Int32>();
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var maxItems = adapter.ParameterBlockSize;
                foreach (var split in businessEventIdAndbankTransactionIsCreditItems.Split(maxItems))
                {
                    // Money in is a debit (Amount > 0) on the bank account, money out a credit (Amount < 0).
                    var creditIds = split.Where(i => i.Item2).Select(i => i.Item1).ToArray();
                    var debitIds = split.Where(i => !i.Item2).Select(i => i.Item1).ToArray();
                    // Joins the credit group and the debit group with OR, so one query covers
                    // both. A credit event id matches only positive-amount lines and a debit id
                    // only negative ones.
                    var side = new PredicateExpression();
                    if (creditIds.Length > 0)
                    {
                        side.AddWithOr(JournalTransactionFields.BusinessEventId == creditIds & JournalLineFields.Amount > 0);
                    }
                    if (debitIds.Length > 0)
                    {
                        side.AddWithOr(JournalTransactionFields.BusinessEventId == debitIds & JournalLineFields.Amount < 0);
                    }

                    var filter = new QueryFactory().JournalLine
                        .From(QueryTarget.InnerJoin(JournalLineEntity.Relations.JournalTransactionEntityUsingJournalTransactionRecordId))
                        .Where(JournalLineFields.AccountRecordId == accountId)
                        .AndWhere(JournalTransactionFields.Status == TransactionStatuses.Active)
                        .AndWhere(side)
                        .Select(JournalTransactionFields.BusinessEventId, JournalLineFields.RecordId);
                    // Each row holds the two selected columns in order: BusinessEventId, then
                    // RecordId.
                    foreach (var row in adapter.FetchQuery(filter))
                    {
                        var businessEventId = (Int32)row[0];
                        var lineId = (Int32)row[1];
                        Int32 latestLineId;
                        // Keeps the largest line id per event across all splits. For example, rows
                        // (7, 12) and then (7, 30) leave 7 mapped to 30.
                        if (!latestLineIds.TryGetValue(businessEventId, out latestLineId) || lineId > latestLineId)
                        {
                            latestLineIds[businessEventId] = lineId;
                        }
                    }
                }
            }

            // Event ids with no matching line have no key in the result.
            return latestLineIds;
        }
        #endregion
    }
}
