/*
 * Contract handed to repositories: a connection string together with the unit of work.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen
{
    public interface IAdapterContext
    {
        string DbConnection { get; }

        IUnitOfWork2 UnitOfWork { get; }
    }
}
