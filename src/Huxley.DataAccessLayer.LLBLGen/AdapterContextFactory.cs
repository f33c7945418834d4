/*
 * Builds adapter contexts from an IConnection by copying its ConnectionString. The one-argument
 * overload starts a new UnitOfWork2, and the other lets the caller supply an existing unit of work
 * to share.
 */
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen
{
    public static class AdapterContextFactory
    {
        public static IAdapterContext CreateAdapterContext(IConnection connection)
        {
            return CreateAdapterContext(connection, new UnitOfWork2());
        }

        public static IAdapterContext CreateAdapterContext(IConnection connection, IUnitOfWork2 unitOfWork)
        {
            return new AdapterContext(connection.ConnectionString, unitOfWork);
        }
    }
}
