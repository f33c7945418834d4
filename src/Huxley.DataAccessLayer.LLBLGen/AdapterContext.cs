/*
 * Holds the connection string and the LLBLGen unit of work that one piece of work queues entities
 * on; both are fixed at construction.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen
{
    public class AdapterContext : IAdapterContext
    {
        public AdapterContext(string dbConnection, IUnitOfWork2 unitOfWork)
        {
            DbConnection = dbConnection;
            UnitOfWork = unitOfWork;
        }

        public string DbConnection { get; private set; }

        public IUnitOfWork2 UnitOfWork { get; private set; }
    }
}
