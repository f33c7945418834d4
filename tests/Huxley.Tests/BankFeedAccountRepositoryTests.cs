/*
 * Checks the bank feed account repository against a TestDb. Each test seeds rows through db.Save,
 * db.Feed or the Add helper, makes its writes inside db.Run with the context that call passes, and
 * reads back through a fresh db.Context(). Several assertions compare whole sequences, so they
 * also fix the order in which the repository returns rows.
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class BankFeedAccountRepositoryTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test gets its own
        /// TestDb and repository.
        /// </summary>
        private readonly TestDb db = new TestDb();
        private readonly IBankFeedAccountRepository repo = TestDb.Repo<IBankFeedAccountRepository>();

        private void Add(params BankFeedAccountEntity[] accounts)
        {
            db.Run(c => Array.ForEach(accounts, a => repo.AddBankFeedAccount(c, a)));
        }

        [Fact]
        public void AddsAssociatesAndFindsBankFeedAccounts()
        {
            var bank = new BankEntity { Name = "ANZ" };
            db.Save(bank);
            var first = repo.GetNewBankFeedAccount();
            first.BankId = bank.RecordId;
            first.TranslatorAccountId = "t1";
            // The first account is linked to the bank, while the second has no bank and is already
            // tied to account 7.
            Add((BankFeedAccountEntity)first, new BankFeedAccountEntity { TranslatorAccountId = "t2", AccountId = 7 });
            var fetched = Assert.Single(repo.GetBankFeedAccountsByBankFeedAccountId(db.Context(), new[] { first.Id }));
            fetched.AccountId = 5;
            db.Run(c => repo.AssociateBankFeedWithAccount(c, new[] { (BankFeedAccountEntity)fetched }));

            var ctx = db.Context();
            // The null entry shows that an account without a bank is still returned, with its Bank
            // navigator empty.
            Assert.Equal(new[] { "ANZ", null }, repo.GetBankFeedAccountWithBank(ctx).Select(a => ((BankFeedAccountEntity)a).Bank?.Name));
            Assert.Equal(first.Id, Assert.Single(repo.GetBankFeedAccountsByAccountIds(ctx, new[] { 5, 6 })).Id);
            Assert.Equal(7, Assert.Single(repo.GetBankFeedAccountsByTranslatorAccountId(ctx, new[] { "t2" })).AccountId);
            // Only account 5 was associated above, so account 6 finds nothing.
            Assert.Equal(new[] { true, false }, new[] { 5, 6 }.Select(id => repo.HasBankFeedAccount(ctx, id)));
        }

        [Fact]
        public void TellsWhetherAnUnassociatedAccountHasTransactions()
        {
            // Account 5 has a transaction and the unassociated feed has none, so the first check
            // is false; the later unassociated feed carries a transaction and makes it true.
            db.Feed(5, new BankFeedTransactionEntity());
            db.Feed(null);
            Assert.False(repo.HasUnassociatedAccountWithBankFeedTransaction(db.Context()));

            db.Feed(null, new BankFeedTransactionEntity());
            Assert.True(repo.HasUnassociatedAccountWithBankFeedTransaction(db.Context()));
        }

        [Fact]
        public void DeletesAccountsWithTheirEventsAndMergesImportIntoOnboarding()
        {
            var events = new[] { db.Feed(1), db.Feed(null), db.Feed(9) };
            var accounts = events.Select(e => e.BankFeedAccount).ToArray();
            db.Run(c =>
            {
                repo.DeleteBankFeedWithAccount(c, new[] { accounts[0].Id });
                // After the merge only the import-created account (accounts[1]) is expected to
                // remain, carrying AccountId 9, and the onboarding account's event now points at
                // it.
                repo.MergeAccountsCreatedOnImportAndOnOnboarding(c, accounts[1], accounts[2]);
            });

            var left = Assert.Single(repo.GetBankFeedAccountsByBankFeedAccountId(db.Context(), accounts.Select(a => a.Id).ToArray()));
            Assert.Equal(new int?[] { accounts[1].Id, 9 }, new[] { left.Id, left.AccountId });
            var feeds = TestDb.Repo<IBankFeedsRepository>();
            // Deleting the account also removed its feed event.
            Assert.False(feeds.CheckBankFeedEventIsExist(db.Context(), events[0].Id));
            Assert.Equal(left.Id, feeds.GetBankFeedEventByBankFeedEventId(db.Context(), events[2].Id).BankFeedAccountId);
        }

        [Fact]
        public void GivesTheLatestClosingBalanceOfTheAccount()
        {
            Func<int, int, BankFeedAccountEntity> closing = (id, month) =>
                new BankFeedAccountEntity { AccountId = id, ClosingBalanceDate = new DateTime(2024, month, 1), ClosingBalance = month };
            // Account 5 has closings in January (balance 1) and February (balance 2), plus one
            // with no date; the latest is February with 2, and account 7, which has no rows, gives
            // a pair of nulls.
            Add(closing(5, 1), closing(5, 2), new BankFeedAccountEntity { AccountId = 5 }, closing(6, 3));

            Assert.Equal(Tuple.Create<DateTime?, decimal?>(new DateTime(2024, 2, 1), 2m), repo.GetLatestClosingBalance(db.Context(), 5));
            Assert.Equal(Tuple.Create<DateTime?, decimal?>(null, null), repo.GetLatestClosingBalance(db.Context(), 7));
        }
    }
}
