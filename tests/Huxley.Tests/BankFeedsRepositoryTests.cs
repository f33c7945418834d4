/*
 * Checks the bank feeds repository over feed events, their transactions, import information, links
 * from transactions to journal lines, and suggestion dismissals. Tests build events with db.Feed,
 * passing an account id and the transactions to attach, and use Tx for transactions that all share
 * the description "Rent". Writes run inside db.Run and reads use db.Context(). Several assertions
 * compare whole sequences, so they also fix the order of results.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.DTOs;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class BankFeedsRepositoryTests
    {
        /// <summary>
        /// Day2 is the day after Day1, giving the date-range cases two distinct days to tell apart.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2024, 5, 1), Day2 = Day1.AddDays(1);
        private readonly TestDb db = new TestDb();
        private readonly IBankFeedsRepository repo = TestDb.Repo<IBankFeedsRepository>();

        /// <summary>
        /// Status 0 is the unmatched state; the status test shows that Matched is stored as 1.
        /// </summary>
        private static BankFeedTransactionEntity Tx(string id, DateTime date, decimal amount, int status = 0)
        {
            return new BankFeedTransactionEntity { TranslatorTransactionId = id, Date = date, Amount = amount, Description = "Rent", Status = status };
        }

        private static BankFeedRecordSuggestionDismissalPair Dismissal(int transactionId, int businessEventId)
        {
            return new BankFeedRecordSuggestionDismissalPair { BankFeedTransactionId = transactionId, BusinessEventId = businessEventId };
        }

        [Fact]
        public void ImportsEventsWithInformationAndDeletesOneWithItsTransactions()
        {
            var user = new UserEntity { Name = "Ann" };
            var account = new AccountEntity { Name = "Cheque" };
            db.Save(user, account);
            // kept sits on account 99 with one transaction and must survive the deletion of e,
            // which sits on the Cheque account with two transactions.
            var kept = db.Feed(99, Tx("c", Day1, 3));
            var e = db.Feed(account.Id, Tx("a", Day1, 10), Tx("b", Day2, -4));
            int[] ids = { kept.BankFeedTransactions[0].Id, e.BankFeedTransactions[0].Id };
            db.Run(c =>
            {
                repo.AddBankFeedImportInformation(c, new[] { kept, e }.Select(x =>
                {
                    var info = repo.GetNewBankFeedImportInformation();
                    info.BankFeedEventId = x.Id;
                    info.UserId = user.Id;
                    return info;
                }).ToList());
                // Both first transactions are dismissed against business event 1, so a later check
                // can show which dismissal outlives the delete.
                repo.UpsertRecordSuggestionDismissals(c, ids.Select(id => (IBankFeedRecordSuggestionDismissalPair)Dismissal(id, 1)).ToList());
            });
            var ctx = db.Context();

            var found = (BankFeedImportInformationEntity)Assert.Single(repo.GetBankFeedImportInformationByAccountId(ctx, account.Id));
            // The navigators from the import information through the event and feed account to the
            // account, and to the user, must all be filled by this one call.
            Assert.Equal(new[] { e.Id.ToString(), "Cheque", "Ann" }, new[] { found.BankFeedEventId.ToString(), found.BankFeedEvent.BankFeedAccount.Account.Name, found.User.Name });
            // The event made by db.Feed is expected to read back as an import.
            Assert.Equal(BankFeedEventType.Import, repo.GetBankFeedEventByBankFeedEventId(ctx, e.Id).Type);
            Assert.Equal(new[] { 10m, -4m }, repo.GetBankFeedImportTransactionsByBankFeedEventId(ctx, e.Id).Select(t => t.Amount));
            Assert.Equal(new[] { Day1, Day2 }, repo.GetBankFeedImportTransactionIdAndDateByBankFeedEventId(ctx, e.Id).Select(t => t.Date));

            db.Run(c =>
            {
                // Rows that point at the event go before the event itself: first the transactions,
                // then the import information, then the event.
                repo.DeleteBankFeedTransactions(c, e.Id);
                repo.DeleteBankFeedImportInformation(c, e.Id);
                repo.DeleteBankFeedEvent(c, e.Id);
            });
            Assert.Equal(new[] { false, true }, new[] { e.Id, kept.Id }.Select(id => repo.CheckBankFeedEventIsExist(ctx, id)));
            Assert.Empty(repo.GetBankFeedImportTransactionsByBankFeedEventId(ctx, e.Id));
            Assert.Single(repo.GetBankFeedImportTransactionsByBankFeedEventId(ctx, kept.Id));
            Assert.Empty(repo.GetBankFeedImportInformationByAccountId(ctx, account.Id));
            Assert.Single(repo.GetBankFeedImportInformationByAccountId(ctx, 99));
            // The delete block also removed the dismissal of e's transaction, leaving only the one
            // for kept's transaction.
            Assert.Equal(ids[0], Assert.Single(repo.GetRecordSuggestionDismissals(ctx, ids)).BankFeedTransactionId);
        }

        [Fact]
        public void LooksUpTransactions()
        {
            // Account 5 holds a on Day1 and b on Day2 with status 1, account 6 holds c on Day1,
            // and account 7 has an event with no transactions.
            var e5 = db.Feed(5, Tx("a", Day1, 10), Tx("b", Day2, -4, 1));
            var e6 = db.Feed(6, Tx("c", Day1, 10));
            var e7 = db.Feed(7);
            int a = e5.BankFeedTransactions[0].Id, b = e5.BankFeedTransactions[1].Id, c = e6.BankFeedTransactions[0].Id;
            int[] accounts = { e5.BankFeedAccountId, e6.BankFeedAccountId, e7.BankFeedAccountId };
            var ctx = db.Context();

            // b has status 1, so only a and c count as unmatched.
            Assert.Equal(new[] { a, c }, repo.GetUnmatchedBankFeedTransactions(ctx).Select(t => t.Id));
            Assert.Equal(new[] { a, b }, repo.GetBankFeedTransactions(ctx, new[] { a, b }).Select(t => t.Id));
            Assert.Equal(Day2, Assert.Single(repo.GetBankFeedTransactionsOnlyWithDateByJournaline(ctx, new[] { b })).Date);
            // A range from Day1 to Day1 includes a, which is dated Day1, and null bounds set no
            // limit, so both of account 5's transactions come back.
            Assert.Equal(new[] { a }, repo.GetBankFeedTransactionsInDateRange(ctx, Day1, Day1, 5).Select(t => t.Id));
            Assert.Equal(new[] { a, b }, repo.GetBankFeedTransactionsInDateRange(ctx, null, null, 5).Select(t => t.Id));
            // Only translator ids that exist are returned, so "z" is dropped.
            Assert.Equal(new[] { "a", "c" }, repo.GetBankFeedTransactionByTranslatorTransactionIds(ctx, new[] { "a", "c", "z" }));
            // Each tuple is a description, date and amount. "rent" on Day1 for 10 matches both a
            // and c despite the case difference, while -4 on Day1 matches nothing because b is
            // dated Day2; limiting the search to account 5 leaves only a.
            var details = new[] { Tuple.Create("rent", Day1, 10m), Tuple.Create("Rent", Day1, -4m) };
            Assert.Equal(10m, Assert.Single(repo.GetExistingBankFeedTransactions(ctx, details, 5)).Amount);
            Assert.Equal(2, repo.GetExistingBankFeedTransactions(ctx, details, null).Count());
            // Only account 5's feed has a Matched transaction (b). With no status filter any
            // transaction counts, so only account 7's empty feed is left out.
            Assert.Equal(new[] { accounts[0] }, repo.HasBankTransaction(ctx, accounts, FeedTransactionStatus.Matched));
            Assert.Equal(accounts.Take(2), repo.HasBankTransaction(ctx, accounts, null));
        }

        [Fact]
        public void UpdatesStatusAndNote()
        {
            var e = db.Feed(5, Tx("a", Day1, 1), Tx("b", Day1, 2));
            int[] ids = e.BankFeedTransactions.Select(t => t.Id).ToArray();
            db.Run(c =>
            {
                repo.UpdateBankFeedTransactionLinesStatus(c, new[] { ids[0] }, FeedTransactionStatus.Matched);
                repo.UpdateBankFeedTransactionNote(c, ids[1], "checked");
            });

            var stored = repo.GetBankFeedTransactions(db.Context(), ids).ToList();
            // Matched is stored as status 1 on the first transaction, and the note lands only on
            // the second.
            Assert.Equal(new[] { 1, 0 }, stored.Select(t => t.Status));
            Assert.Equal(new[] { null, "checked" }, stored.Select(t => t.Note));
        }

        [Fact]
        public void AddsFindsUpdatesAndDeletesBankFeedJournalLines()
        {
            var e = db.Feed(5, Tx("a", Day1, 10), Tx("b", Day2, 20));
            int t1 = e.BankFeedTransactions[0].Id, t2 = e.BankFeedTransactions[1].Id;
            // Each journal line on account record 5 gets its own journal transaction and business
            // event. The event's Description is the invoice name, and its Memo is that name
            // prefixed with "m ".
            var lines = new[] { "INV-1", "INV-2" }.Select(n => new JournalLineEntity
            {
                AccountRecordId = 5,
                JournalTransaction = new JournalTransactionEntity { EventIdentifier = "x", BusinessEvent = new BusinessEventEntity { Description = n, Memo = "m " + n } }
            }).ToArray();
            db.Save(lines);
            int l1 = lines[0].Id, event1 = lines[0].JournalTransaction.BusinessEvent.Id;
            db.Run(c => repo.AddBankFeedJournalLines(c, new IBankFeedJournalLine[]
            {
                new BankFeedJournalLineEntity { BankFeedTransactionId = t1, JournalLineId = l1 },
                new BankFeedJournalLineEntity { BankFeedTransactionId = t2, JournalLineId = lines[1].Id }
            }));
            var ctx = db.Context();
            var added = repo.GetBankFeedJournalLinesByBankFeedIds(ctx, new[] { t1, t2 }).ToArray();
            // The two links are expected back in the order of t1 and t2.
            int b1 = added[0].Id, b2 = added[1].Id;

            Assert.Equal(t2, Assert.Single(repo.GetBankFeedJournalLines(ctx, new[] { b2 })).BankFeedTransactionId);
            Assert.Equal(b1, Assert.Single(repo.GetBankFeedJournalLineByJournalLineIds(ctx, new[] { l1 })).Id);
            // Only t2 is dated Day2, so a filter from Day2 on account 5 finds just its link; a
            // filter with nothing set throws.
            Assert.Equal(b2, Assert.Single(repo.GetBankFeedJournalLines(ctx, new TestFilter { AccountId = 5, StartDate = Day2 })).Id);
            Assert.Throws<ArgumentOutOfRangeException>(() => repo.GetBankFeedJournalLines(ctx, new TestFilter()));
            Assert.Equal(b1, Assert.Single(repo.GetBankFeedJournalLinesByBankFeedId(ctx, t1)).Id);
            Assert.Equal(b1, Assert.Single(repo.GetBankFeedJournalLinesByBankFeedTransactionIds(ctx, new[] { t1 })).Id);
            var auto = (BankFeedJournalLineEntity)Assert.Single(repo.GetBankFeedJournalLinesCreatedByAutoMatching(ctx, new[] { t2 }));
            Assert.Equal("INV-2", auto.JournalLine.JournalTransaction.BusinessEvent.Description);
            // Both pairs name the INV-1 business event, and only t1's journal line belongs to it,
            // so only t1's link is approved.
            var approved = (BankFeedJournalLineEntity)Assert.Single(repo.GetApprovedBankTransactionLines(ctx, 5, new[] { Tuple.Create(t1, event1), Tuple.Create(t2, event1) }));
            Assert.Equal("INV-1", approved.JournalLine.JournalTransaction.EventIdentifier);
            var withJournal = (BankFeedJournalLineEntity)Assert.Single(repo.GetBankFeedJournalLinesWithJournalLineAndJournalTransaction(ctx, new[] { b2 }));
            // The journal transaction's Description is expected to hold the business event's memo
            // text.
            Assert.Equal("m INV-2", withJournal.JournalLine.JournalTransaction.Description);

            // The matching type is set by transaction id, so only b1 (on t1) becomes 3 and b2
            // keeps 0.
            db.Run(c => repo.UpdateBankFeedJournalLineMatchingType(c, t1, 3));
            Assert.Equal(new[] { 3, 0 }, repo.GetBankFeedJournalLines(ctx, new[] { b1, b2 }).Select(b => ((BankFeedJournalLineEntity)b).MatchingType));
            db.Run(c =>
            {
                repo.DeleteBankFeedJournalLines(c, new[] { added[0] });
                // Deleting an empty list is expected to succeed and change nothing.
                repo.DeleteBankFeedJournalLines(c, new IBankFeedJournalLine[0]);
            });
            Assert.Equal(b2, Assert.Single(repo.GetBankFeedJournalLines(ctx, new[] { b1, b2 })).Id);
        }

        [Fact]
        public void UpsertsSuggestionDismissalsWithoutDuplicates()
        {
            // The pair (1, 10) appears twice and the loop repeats every upsert, so that pair is
            // written four times and the category pair twice, yet each must be stored only once.
            var records = new IBankFeedRecordSuggestionDismissalPair[] { Dismissal(1, 10), Dismissal(1, 10), Dismissal(2, 20) };
            var category = new BankFeedCategorySuggestionDismissalPair { BankFeedTransactionId = 1, AccountId = 7 };
            for (int i = 0; i < 2; i++)
            {
                db.Run(c =>
                {
                    repo.UpsertRecordSuggestionDismissals(c, records);
                    repo.UpsertRecordSuggestionDismissals(c, new IBankFeedRecordSuggestionDismissalPair[0]);
                    repo.UpsertCategorySuggestionDismissal(c, category);
                });
            }
            db.Run(c => repo.UpsertCategorySuggestionDismissal(c, new BankFeedCategorySuggestionDismissalPair { BankFeedTransactionId = 2, AccountId = 8 }));
            var ctx = db.Context();

            // Asking for transaction 1 twice still yields a single dismissal.
            Assert.Equal(10, Assert.Single(repo.GetRecordSuggestionDismissals(ctx, new[] { 1, 1 })).BusinessEventId);
            // Transaction 2's category dismissal is outside the request, so only transaction 1's,
            // with account 7, comes back.
            Assert.Equal(7, Assert.Single(repo.GetCategorySuggestionDismissals(ctx, new[] { 1 })).AccountId);
        }
    }
}
