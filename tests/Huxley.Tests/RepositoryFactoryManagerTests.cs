/*
 * Checks the singleton factory: each repository interface requested yields its matching class, and
 * CreateAdapterContext passes the connection string through as DbConnection. A type with no
 * repository behind it is refused.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Factory;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    public class RepositoryFactoryManagerTests
    {
        [Fact]
        public void CreatesEachRepositoryAndRejectsAnUnknownType()
        {
            var factory = RepositoryFactoryManager.Instance;

            Assert.IsType<MatchTransactionRepository>(factory.CreateRepository<IMatchTransactionRepository>());
            Assert.IsType<BankRepository>(factory.CreateRepository<IBankRepository>());
            Assert.IsType<BankFeedAccountRepository>(factory.CreateRepository<IBankFeedAccountRepository>());
            Assert.IsType<BankFeedsRepository>(factory.CreateRepository<IBankFeedsRepository>());
            Assert.IsType<JournalRepository>(factory.CreateRepository<IJournalRepository>());
            Assert.IsType<BankFeedRuleRepository>(factory.CreateRepository<IBankFeedRuleRepository>());
            Assert.Equal("Server=memory", factory.CreateAdapterContext(new TestConnection { ConnectionString = "Server=memory" }).DbConnection);

            // Asking for IRepositoryFactoryManager, which is not among the repository types,
            // throws a HuxleyServiceException carrying the RepositoryItemNotDefined code.
            var error = Assert.Throws<HuxleyServiceException>(() => factory.CreateRepository<IRepositoryFactoryManager>());
            Assert.Equal(ExceptionCodes.RepositoryItemNotDefined, error.Code);
        }
    }
}
