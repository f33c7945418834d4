// Stand-in for LLBLGen Pro's QuerySpec adapter extensions: fetches that run queries on the adapter's store.
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace SD.LLBLGen.Pro.QuerySpec.Adapter
{
    public static class AdapterExtensions
    {
        /// <summary>
        /// This stub runs queries on the adapter's in-memory store under the store's lock, whereas
        /// LLBLGen Pro sends them to the database.
        /// </summary>
        public static EntityCollection<T> FetchQuery<T>(this IDataAccessAdapter adapter, IEntityQuery<T> query) where T : EntityBase2, new()
        {
            var store = ((DataAccessAdapterBase)adapter).Store;
            lock (store.Sync)
            {
                return ((EntityQuery<T>)query).Fetch(store);
            }
        }

        public static System.Collections.Generic.List<object[]> FetchQuery(this IDataAccessAdapter adapter, DynamicQuery query)
        {
            var store = ((DataAccessAdapterBase)adapter).Store;
            lock (store.Sync)
            {
                return query.Fetch(store);
            }
        }

        public static T FetchScalar<T>(this IDataAccessAdapter adapter, DynamicQuery query)
        {
            var first = adapter.FetchQuery(query).FirstOrDefault();
            return ValueConvert.To<T>(first == null ? null : first[0]);
        }

        public static T FetchFirst<T>(this IDataAccessAdapter adapter, EntityQuery<T> query) where T : EntityBase2, new()
        {
            return adapter.FetchQuery(query).FirstOrDefault();
        }
    }
}
