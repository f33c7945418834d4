/*
 * Checks the bank feed rule repository. Rules are saved with their child accounts, allocations and
 * conditions through the Save helper, then read back, changed, searched by what they reference and
 * deleted. Writes run inside db.Run and reads go through db.Context().
 */
using System;
using System.Linq;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class BankFeedRuleRepositoryTests
    {
        private readonly TestDb db = new TestDb();
        private readonly IBankFeedRuleRepository repo = TestDb.Repo<IBankFeedRuleRepository>();

        /// <summary>
        /// Every rule saved here gets exactly one allocation, even when jobId is null, plus one
        /// rule account for each id given.
        /// </summary>
        private BankFeedRuleEntity Save(string name, int? categoryId = null, int? jobId = null, params int[] accountIds)
        {
            var rule = new BankFeedRuleEntity { Name = name, CategoryId = categoryId };
            Array.ForEach(accountIds, id => rule.BankFeedRuleAccounts.Add(new BankFeedRuleAccountEntity { AccountId = id }));
            rule.BankFeedRuleAllocations.Add(new BankFeedRuleAllocationEntity { JobId = jobId });
            db.Run(c => repo.SaveBankFeedRule(c, rule));
            return rule;
        }

        [Fact]
        public void SavesFindsAndDeletesRulesWithTheirChildren()
        {
            var accounts = new[] { new AccountEntity { Name = "Rent" }, new AccountEntity { Name = "Power" } };
            db.Save(accounts);
            var rent = Save("Rent", null, null, accounts[0].Id, accounts[1].Id);
            rent.BankFeedRuleConditions.Add(new BankFeedRuleConditionEntity { CriteriaValue = "rent" });
            // Saving the same rule again stores the condition that was added after the first save.
            db.Run(c => repo.SaveBankFeedRule(c, rent));
            var fee = Save("Fee");
            var ctx = db.Context();

            var fetched = (BankFeedRuleEntity)Assert.Single(repo.GetRuleByIdWithAccountsAllocationsConditions(ctx, new[] { rent.Id }));
            Assert.Equal(new[] { 2, 1, 1 }, new[] { fetched.BankFeedRuleAccounts.Count, fetched.BankFeedRuleAllocations.Count, fetched.BankFeedRuleConditions.Count });
            fetched.BankFeedRuleAccounts.Remove(fetched.BankFeedRuleAccounts[0]);
            // Saving after removing an account from the collection deletes that account row,
            // leaving only Power.
            db.Run(c => repo.SaveBankFeedRule(c, fetched));
            // The Fee rule has no accounts and is expected to be absent, so only Rent comes back.
            var all = (BankFeedRuleEntity)Assert.Single(repo.GetAllRulesWithAccounts(ctx));
            Assert.Equal("Power", Assert.Single(all.BankFeedRuleAccounts).Account.Name);
            // The lookup is expected to ignore case, so "fee" finds the rule saved as "Fee".
            Assert.Equal(fee.Id, repo.GetItemByName(ctx, "fee").Id);

            // An empty id list is rejected with ArgumentOutOfRangeException rather than deleting
            // nothing.
            Assert.Throws<ArgumentOutOfRangeException>(() => repo.DeleteRules(ctx, new int[0]));
            db.Run(c => repo.DeleteRules(c, new[] { rent.Id }));
            Assert.Equal(fee.Id, Assert.Single(repo.GetRuleByIdWithAccountsAllocationsConditions(ctx, new[] { rent.Id, fee.Id })).Id);
        }

        [Fact]
        public void FindsAndRemovesWhatRulesReference()
        {
            // Rent references category 3, job 4 and account 5; Fee references category 30 and job
            // 40 but no account.
            var rule = Save("Rent", 3, 4, 5);
            var other = Save("Fee", 30, 40);
            var ctx = db.Context();
            var bankFeedAccounts = new[] { 5, 6 }.Select(id => new BankFeedAccountEntity { AccountId = id }).ToArray();
            db.Run(c => Array.ForEach(bankFeedAccounts, a => TestDb.Repo<IBankFeedAccountRepository>().AddBankFeedAccount(c, a)));
            var events = new int?[] { rule.Id, other.Id, null }.Select(id => new BusinessEventEntity { BfcreationRuleId = id }).ToArray();
            db.Save(events);

            Assert.Equal(new[] { true, false }, new[] { 3, 4 }.Select(id => repo.HasReferencedToCategory(ctx, id)));
            Assert.Equal(new[] { true, false }, new[] { 4, 3 }.Select(id => repo.HasReferencedToJob(ctx, id)));
            // Only the bank feed account tied to account 5 is named by a rule, so its id alone
            // comes back.
            Assert.Equal(new[] { bankFeedAccounts[0].Id }, repo.HasBankAccount(ctx, bankFeedAccounts.Select(a => a.Id).ToArray()));
            Assert.Equal(new[] { events[0].Id }, repo.GetBusinessEventWithRuleId(ctx, rule.Id));

            // Removing the references to category 3 and job 4 leaves Fee's category 30 and job 40
            // in place.
            db.Run(c =>
            {
                repo.RemoveCategoryReferenced(c, 3);
                repo.RemoveJobReferenced(c, 4);
            });
            Assert.Equal(new[] { false, true }, new[] { 3, 30 }.Select(id => repo.HasReferencedToCategory(ctx, id)));
            Assert.Equal(new[] { false, true }, new[] { 4, 40 }.Select(id => repo.HasReferencedToJob(ctx, id)));
        }
    }
}
