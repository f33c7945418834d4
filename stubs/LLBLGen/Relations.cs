// Stand-in for LLBLGen Pro's relations, prefetch paths and sort clauses.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    /// <summary>
    /// Only two relation kinds exist in this stub, while LLBLGen's RelationType also has OneToOne
    /// and ManyToMany.
    /// </summary>
    public enum RelationType
    {
        OneToMany,
        ManyToOne
    }

    // ManyToOne: the start entity holds the FK and its navigator is single.
    // OneToMany: the start entity holds the PK and its navigator is a collection of the other entity.
    public class EntityRelation
    {
        public EntityRelation(RelationType type, string mappedFieldName, IEntityField2 pkField, IEntityField2 fkField)
        {
            TypeOfRelation = type;
            MappedFieldName = mappedFieldName;
            PkField = pkField;
            FkField = fkField;
        }

        public RelationType TypeOfRelation { get; private set; }

        public string MappedFieldName { get; private set; }

        public IEntityField2 PkField { get; private set; }

        public IEntityField2 FkField { get; private set; }
    }

    public class SortClause
    {
        internal SortClause(object source, bool descending)
        {
            Source = source;
            Descending = descending;
        }

        internal object Source { get; private set; }

        internal bool Descending { get; private set; }

        // Orders rows as SQL Server would: nulls first when ascending.
        internal static List<T> Apply<T>(IEnumerable<T> items, IList<SortClause> sorts, Func<T, QueryRow> rowOf)
        {
            if (sorts == null || sorts.Count == 0)
            {
                return items.ToList();
            }
            return items.OrderBy(item => item, Comparer<T>.Create((a, b) => CompareRows(sorts, rowOf(a), rowOf(b)))).ToList();
        }

        private static int CompareRows(IList<SortClause> sorts, QueryRow a, QueryRow b)
        {
            foreach (var sort in sorts)
            {
                var va = Expression.ValueOf(sort.Source, a);
                var vb = Expression.ValueOf(sort.Source, b);
                var result = va == null ? (vb == null ? 0 : -1) : vb == null ? 1 : ValueConvert.Compare(va, vb) ?? 0;
                if (result != 0)
                {
                    return sort.Descending ? -result : result;
                }
            }
            return 0;
        }
    }

    public interface IPrefetchPathElement2
    {
        IPrefetchPathElement2 WithSubPath(params IPrefetchPathElement2[] subPaths);

        IPrefetchPathElement2 WithFilter(IPredicate filter);

        IPrefetchPathElement2 WithOrdering(params SortClause[] sortClauses);

        IPrefetchPathElement2 WithInclusions(params IEntityField2[] fields);
    }

    public class PrefetchPathElement2 : IPrefetchPathElement2
    {
        private readonly List<PrefetchPathElement2> subPaths = new List<PrefetchPathElement2>();
        private readonly List<SortClause> sorts = new List<SortClause>();
        private IPredicate filter;

        public PrefetchPathElement2(EntityRelation relation, Type targetType)
        {
            Relation = relation;
            TargetType = targetType;
        }

        public EntityRelation Relation { get; private set; }

        public Type TargetType { get; private set; }

        public IPrefetchPathElement2 WithSubPath(params IPrefetchPathElement2[] paths)
        {
            subPaths.AddRange(paths.Cast<PrefetchPathElement2>());
            return this;
        }

        public IPrefetchPathElement2 WithFilter(IPredicate predicate)
        {
            filter = predicate;
            return this;
        }

        public IPrefetchPathElement2 WithOrdering(params SortClause[] sortClauses)
        {
            sorts.AddRange(sortClauses);
            return this;
        }

        // Inclusions only narrow the fetched columns: every column is fetched here.
        public IPrefetchPathElement2 WithInclusions(params IEntityField2[] fields)
        {
            return this;
        }

        // Fills the navigator of each parent with the related entities that pass the filter, then the sub-paths.
        internal void Fetch(InMemoryStore store, IList<EntityBase2> parents)
        {
            if (parents.Count == 0)
            {
                return;
            }
            bool single = Relation.TypeOfRelation == RelationType.ManyToOne;
            var parentKey = single ? Relation.FkField : Relation.PkField;
            var targetKey = single ? Relation.PkField : Relation.FkField;
            var targetName = EntityBase2.NameOf(TargetType);
            var keys = parents.Select(p => p.Fields[parentKey.Name].CurrentValue).Where(k => k != null).ToList();
            var rows = store.Rows(targetName, filter).Where(r => keys.Any(k => ValueConvert.Compare(r.Get(targetKey), k) == 0));
            var fetched = SortClause.Apply(rows, sorts, r => r).Select(r =>
            {
                var entity = (EntityBase2)Activator.CreateInstance(TargetType);
                entity.Load(r.Entities[targetName]);
                return entity;
            }).ToList();

            foreach (var parent in parents)
            {
                var key = parent.Fields[parentKey.Name].CurrentValue;
                var matches = fetched.Where(e => ValueConvert.Compare(e.Fields[targetKey.Name].CurrentValue, key) == 0);
                if (single)
                {
                    parent.SetRelated(Relation, matches.FirstOrDefault());
                }
                else
                {
                    var collection = parent.GetCollection(Relation, TargetType);
                    foreach (var match in matches)
                    {
                        collection.AddEntity(match);
                    }
                }
            }

            foreach (var subPath in subPaths)
            {
                subPath.Fetch(store, fetched);
            }
        }
    }
}
