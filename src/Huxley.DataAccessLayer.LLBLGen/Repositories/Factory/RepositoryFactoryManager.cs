/*
 * Holds one shared map from repository interface types to constructor delegates, and hands out
 * repositories and adapter contexts from it. The static Instance creates the manager lazily on
 * first use, and its constructor fills the map. CreateRepository<T> looks up typeof(T) and runs
 * the delegate, so each call builds a new repository. Adapter contexts are delegated to
 * AdapterContextFactory, and subclasses can override those methods.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using SD.LLBLGen.Pro.ORMSupportClasses;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Factory
{
    public class RepositoryFactoryManager : IRepositoryFactoryManager
    {
        /// <summary>
        /// It's a container for every data service.
        /// Whenever a new service is needed, it should be added to this dictionary.
        /// </summary>
        protected readonly IDictionary<Type, Func<Object>> serviceFactoryMap = new ConcurrentDictionary<Type, Func<Object>>();

        /// <summary>
        /// Protected, so outside code gets the manager through Instance, although subclasses can
        /// still construct their own.
        /// </summary>
        protected RepositoryFactoryManager()
        {
            CreateFactoryMap();
        }

        /// <summary>
        /// A lazy-loaded factory manager instance.
        /// </summary>
        private static readonly Lazy<IRepositoryFactoryManager> instance = new Lazy<IRepositoryFactoryManager>(() => new RepositoryFactoryManager());

        /// <summary>
        /// Gets the static instance of this factory.
        /// </summary>
        public static IRepositoryFactoryManager Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Helper function for creating de factory map of services.
        /// </summary>
        private void CreateFactoryMap()
        {
            #region --LiveServices API-

            // Map entries are added with Add, so registering the same interface twice throws when
            // the map is built.
            serviceFactoryMap.Add(typeof(IMatchTransactionRepository), () => new MatchTransactionRepository());
            serviceFactoryMap.Add(typeof(IBankRepository), () => new BankRepository());
            serviceFactoryMap.Add(typeof(IBankFeedAccountRepository), () => new BankFeedAccountRepository());

            #endregion

            #region -- Backend-API --

            serviceFactoryMap.Add(typeof(IBankFeedsRepository), () => new BankFeedsRepository());
            serviceFactoryMap.Add(typeof(IJournalRepository), () => new JournalRepository());
            serviceFactoryMap.Add(typeof(IBankFeedRuleRepository), () => new BankFeedRuleRepository());

            #endregion
        }

        /// <summary>
        /// This returns the live map rather than a copy, so changes made through it affect every
        /// later CreateRepository call.
        /// </summary>
        public IDictionary<Type, Func<Object>> ServiceFactoryMap { get { return serviceFactoryMap; } }

        public virtual IAdapterContext CreateAdapterContext(IConnection connection)
        {
            return AdapterContextFactory.CreateAdapterContext(connection);
        }

        public virtual IAdapterContext CreateAdapterContext(IConnection connection, IUnitOfWork2 unitOfWork)
        {
            return AdapterContextFactory.CreateAdapterContext(connection, unitOfWork);
        }

        public virtual T CreateRepository<T>() where T : class
        {
            // For example, CreateRepository<IBankRepository>() finds the BankRepository delegate
            // and returns a new BankRepository.
            if (serviceFactoryMap.TryGetValue(typeof(T), out var factory))
            {
                if (factory != null)
                {
                    return (T)factory();
                }
            }

            // Reached when the type has no entry or its delegate is null.
            throw new HuxleyServiceException(ExceptionCodes.RepositoryItemNotDefined, string.Format("Unable to locate Service type ctor '{0}' in repository factory manager.", typeof(T)));
        }
    }
}
