using System;
using SD.LLBLGen.Pro.ORMSupportClasses;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Factory;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

namespace VALNEVIK.Huxley.Tests
{
    // The caller's part, as the service layer does it: a connection, filters, contexts and commits.
    public class TestConnection : IConnection
    {
        public string ConnectionString { get; set; }
    }

    /// <summary>
    /// Implementing both filter interfaces lets one class serve the date-and-amount, settlement and
    /// transfer queries.
    /// </summary>
    public class TestFilter : IBankFeedsMatchTransactionFilter, IBankFeedsMatchTransactionWithTransferEventsFilter
    {
        public int? AccountId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    // One in-memory database per test.
    public class TestDb
    {
        /// <summary>
        /// A new Guid per instance gives each TestDb its own database, so rows never carry between
        /// tests.
        /// </summary>
        private readonly TestConnection connection = new TestConnection { ConnectionString = "Server=memory;Database=" + Guid.NewGuid() };

        /// <summary>
        /// Repositories are created without a connection. The context passed to each call picks the
        /// database.
        /// </summary>
        public static T Repo<T>() where T : class
        {
            return RepositoryFactoryManager.Instance.CreateRepository<T>();
        }

        public IAdapterContext Context()
        {
            // Each call gives a fresh context on the same connection, so reads see what earlier
            // Run calls committed.
            return RepositoryFactoryManager.Instance.CreateAdapterContext(connection);
        }

        // Runs one unit of work on a new context and commits it.
        public void Run(Action<IAdapterContext> work)
        {
            var context = Context();
            work(context);
            // Rows queued by work are written by this commit, before Run returns.
            context.UnitOfWork.Commit(new HuxleyAdapter(context.DbConnection), true);
        }

        // Saves rows that no repository writes, as the service layer would.
        public void Save(params IEntity2[] entities)
        {
            // All entities go into one unit of work and one commit.
            Run(context => Array.ForEach(entities, e => context.UnitOfWork.AddForSave(e)));
        }

        // Imports the transactions as one event of a new bank feed account on accountId.
        public BankFeedEventEntity Feed(int? accountId, params BankFeedTransactionEntity[] transactions)
        {
            var feedEvent = new BankFeedEventEntity { Type = BankFeedEventType.Import, BankFeedAccount = new BankFeedAccountEntity { AccountId = accountId } };
            Array.ForEach(transactions, feedEvent.BankFeedTransactions.Add);
            // Unlike Save, this goes through the repository's own import path.
            Run(context => Repo<IBankFeedsRepository>().AddBankFeedEventWithTransactions(context, new ISAPIBankFeedEvent[] { feedEvent }));
            return feedEvent;
        }
    }
}
