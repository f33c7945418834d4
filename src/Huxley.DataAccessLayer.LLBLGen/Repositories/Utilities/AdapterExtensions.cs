/*
 * Fetches a typed entity query through any IDataAccessAdapter and returns the resulting entity
 * collection, by forwarding to FetchQuery.
 */
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities
{
    public static class AdapterExtensions
    {
        public static EntityCollection<T> FetchQueryEntity<T>(this IDataAccessAdapter adapter, IEntityQuery<T> query)
            where T : EntityBase2, new()
        {
            return adapter.FetchQuery(query);
        }
    }
}
