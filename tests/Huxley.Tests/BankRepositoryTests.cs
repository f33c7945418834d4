/*
 * Checks that banks added through the repository can be found by code and by name.
 */
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class BankRepositoryTests
    {
        [Fact]
        public void AddsBanksAndFindsThemByCodeAndByName()
        {
            var db = new TestDb();
            var repo = TestDb.Repo<IBankRepository>();
            db.Run(c =>
            {
                foreach (var code in new[] { "ANZ", "BNZ" })
                {
                    var bank = repo.GetNewBank();
                    bank.Code = code;
                    bank.Name = code + " Bank";
                    repo.AddBank(c, bank);
                }
            });

            // The code lookup is expected to ignore case, so "anz" finds ANZ, while the unknown
            // code ASB adds nothing.
            Assert.Equal("ANZ Bank", Assert.Single(repo.GetBankByCode(db.Context(), new[] { "anz", "ASB" })).Name);
            Assert.Equal("BNZ", Assert.Single(repo.GetBankByName(db.Context(), new[] { "BNZ Bank" })).Code);
        }
    }
}
