/*
 * Checks journal line queries for account record 5: which lines count as active, which are
 * reconciled, clearing lines for reconciliation, and picking one line per business event.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class JournalRepositoryTests
    {
        [Fact]
        public void FindsActiveReconciledAndLatestLinesAndClearsThem()
        {
            var db = new TestDb();
            var repo = TestDb.Repo<IJournalRepository>();
            var events = new[] { new BusinessEventEntity(), new BusinessEventEntity() };
            var active = events.Select(e => new JournalTransactionEntity { BusinessEvent = e }).ToArray();
            var reversed = new JournalTransactionEntity { BusinessEvent = events[1], Status = TransactionStatuses.Reversed };
            // The first four lines are active on account 5; the fifth belongs to a reversed
            // transaction and the sixth to account 6.
            var lines = new[]
            {
                new JournalLineEntity { AccountRecordId = 5, Amount = 10, JournalTransaction = active[0] },
                new JournalLineEntity { AccountRecordId = 5, Amount = 20, JournalTransaction = active[0], ReconciledDate = DateTime.Today },
                new JournalLineEntity { AccountRecordId = 5, Amount = -3, JournalTransaction = active[0] },
                new JournalLineEntity { AccountRecordId = 5, Amount = -7, JournalTransaction = active[1] },
                new JournalLineEntity { AccountRecordId = 5, Amount = -9, JournalTransaction = reversed },
                new JournalLineEntity { AccountRecordId = 6, Amount = -1, JournalTransaction = active[1] }
            };
            db.Save(lines);
            int[] ids = lines.Select(l => l.Id).ToArray();
            // Only the first two lines are marked cleared.
            db.Run(c => repo.ClearedForReconciliation(c, ids.Take(2).ToArray(), true));
            var ctx = db.Context();

            // The reversed line and account 6's line are excluded, and each result carries its
            // journal transaction.
            var found = repo.GetActiveJournalLinesWithJournalTransaction(ctx, 5, ids).Cast<JournalLineEntity>().ToList();
            Assert.Equal(ids.Take(4), found.Select(l => l.Id));
            Assert.Equal(new[] { true, true, false, false }, found.Select(l => l.Cleared));
            Assert.All(found, l => Assert.NotNull(l.JournalTransaction));
            // Only the second line has a ReconciledDate.
            Assert.Equal(ids[1], Assert.Single(repo.GetReconciledJournalLines(ctx, ids)).Id);
            // Event 0 with true is expected to give ids[1] (amount 20) rather than the lines for
            // 10 or -3. Event 1 with false gives ids[3] (-7), passing over the reversed -9 and
            // account 6's -1. Event 99 has no lines and gets no entry.
            var latest = repo.GetJournalLinesByBusinessEventIds(ctx, 5, new[] { Tuple.Create(events[0].Id, true), Tuple.Create(events[1].Id, false), Tuple.Create(99, true) });
            Assert.Equal(new[] { ids[1], ids[3] }, latest.OrderBy(p => p.Key).Select(p => p.Value));
        }
    }
}
