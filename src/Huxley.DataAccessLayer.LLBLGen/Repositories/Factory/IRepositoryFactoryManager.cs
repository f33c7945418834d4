/*
 * Declares a factory that builds adapter contexts from a connection, optionally with an LLBLGen
 * unit of work. It also creates repositories by type, using a map from each type to a delegate
 * returning object.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Factory
{
    public interface IRepositoryFactoryManager
    {
        IAdapterContext CreateAdapterContext(IConnection connection);

        IAdapterContext CreateAdapterContext(IConnection connection, IUnitOfWork2 unitOfWork);

        T CreateRepository<T>()
            where T : class;

        IDictionary<Type, Func<object>> ServiceFactoryMap { get; }
    }
}
