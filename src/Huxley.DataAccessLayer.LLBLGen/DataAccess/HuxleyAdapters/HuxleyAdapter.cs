using VALNEVIK.Huxley.Domain.LLBLGen.DatabaseSpecific;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters
{
    public class HuxleyAdapter : DataAccessAdapter
    {
        public HuxleyAdapter(string connectionString) : base(connectionString)
        {
        }

        // SQL Server takes at most 2100 parameters per command; keep blocks of values below that.
        public int ParameterBlockSize { get { return 2000; } }
    }
}
