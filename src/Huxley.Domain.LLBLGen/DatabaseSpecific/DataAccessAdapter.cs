/*
 * Adapter that hands its connection string to DataAccessAdapterBase; HuxleyAdapter derives from
 * it.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DatabaseSpecific
{
    public class DataAccessAdapter : DataAccessAdapterBase
    {
        public DataAccessAdapter(string connectionString) : base(connectionString)
        {
        }
    }
}
