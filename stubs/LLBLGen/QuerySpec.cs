// Stand-in for LLBLGen Pro's QuerySpec: queries that join, filter and order the rows of the in-memory store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace SD.LLBLGen.Pro.QuerySpec
{
    public class JoinOperand
    {
        internal List<Tuple<EntityRelation, bool>> Joins { get; } = new List<Tuple<EntityRelation, bool>>();

        public JoinOperand InnerJoin(EntityRelation relation)
        {
            Joins.Add(Tuple.Create(relation, false));
            return this;
        }

        public JoinOperand LeftJoin(EntityRelation relation)
        {
            Joins.Add(Tuple.Create(relation, true));
            return this;
        }
    }

    public static class QueryTarget
    {
        public static JoinOperand InnerJoin(EntityRelation relation)
        {
            return new JoinOperand().InnerJoin(relation);
        }

        public static JoinOperand LeftJoin(EntityRelation relation)
        {
            return new JoinOperand().LeftJoin(relation);
        }
    }

    // What entity and dynamic queries share: the root entity, its joins, the filter and the ordering.
    public abstract class QueryBase
    {
        internal string Root { get; set; }

        internal JoinOperand Target { get; set; } = new JoinOperand();

        internal IPredicate Filter { get; set; }

        internal List<SortClause> Sorts { get; set; } = new List<SortClause>();

        internal void AddFilter(IPredicate predicate)
        {
            Filter = Filter == null ? predicate : Predicate.Combine(Filter, false, predicate);
        }

        // The joined rows that pass the filter (and the extra predicate), in store order unless ordered.
        internal List<QueryRow> Rows(InMemoryStore store, IPredicate extra = null)
        {
            // This stub evaluates joins, filters and ordering over the in-memory store's rows,
            // whereas LLBLGen Pro translates the query to SQL run by the database.
            IEnumerable<QueryRow> rows = Root == null
                ? new[] { new QueryRow(store, new Dictionary<string, Dictionary<string, object>>()) }
                : store.Rows(Root);
            foreach (var join in Target.Joins)
            {
                rows = Join(store, rows.ToList(), join.Item1, join.Item2);
            }
            rows = rows.Where(r => Predicate.Holds(Filter, r) && Predicate.Holds(extra, r));
            return SortClause.Apply(rows, Sorts, r => r);
        }

        private static IEnumerable<QueryRow> Join(InMemoryStore store, List<QueryRow> rows, EntityRelation relation, bool left)
        {
            foreach (var row in rows)
            {
                bool pkSidePresent = row.Entities.ContainsKey(relation.PkField.ContainingObjectName);
                var known = pkSidePresent ? relation.PkField : relation.FkField;
                var added = pkSidePresent ? relation.FkField : relation.PkField;
                var key = row.Get(known);
                var matches = store.Table(added.ContainingObjectName)
                    .Where(r => ValueConvert.Compare(r[added.Name], key) == 0).ToList();
                // A left join keeps the rows of the relation's start entity (FK side of many-to-one, PK side of one-to-many).
                if (matches.Count == 0 && left && pkSidePresent == (relation.TypeOfRelation == RelationType.OneToMany))
                {
                    matches.Add(null);
                }
                foreach (var match in matches)
                {
                    var entities = new Dictionary<string, Dictionary<string, object>>(row.Entities);
                    entities[added.ContainingObjectName] = match;
                    yield return new QueryRow(store, entities);
                }
            }
        }
    }

    public interface IEntityQuery<T> where T : EntityBase2, new()
    {
        IEntityQuery<T> Where(IPredicate predicate);
    }

    public class EntityQuery<T> : QueryBase, IEntityQuery<T> where T : EntityBase2, new()
    {
        private readonly List<PrefetchPathElement2> paths = new List<PrefetchPathElement2>();

        public EntityQuery()
        {
            Root = EntityBase2.NameOf(typeof(T));
        }

        public EntityQuery<T> Where(IPredicate predicate)
        {
            AddFilter(predicate);
            return this;
        }

        IEntityQuery<T> IEntityQuery<T>.Where(IPredicate predicate)
        {
            return Where(predicate);
        }

        public EntityQuery<T> AndWhere(IPredicate predicate)
        {
            return Where(predicate);
        }

        public EntityQuery<T> From(JoinOperand target)
        {
            Target = target;
            return this;
        }

        public JoinOperand InnerJoin(EntityRelation relation)
        {
            return new JoinOperand().InnerJoin(relation);
        }

        public EntityQuery<T> WithPath(params IPrefetchPathElement2[] pathElements)
        {
            paths.AddRange(pathElements.Cast<PrefetchPathElement2>());
            return this;
        }

        public EntityQuery<T> OrderBy(params SortClause[] sortClauses)
        {
            Sorts.AddRange(sortClauses);
            return this;
        }

        // Include only narrows the fetched columns: every column is fetched here.
        public EntityQuery<T> Include(params IEntityField2[] fields)
        {
            return this;
        }

        // An entity fetch returns each root entity once anyway.
        public EntityQuery<T> Distinct()
        {
            return this;
        }

        public DynamicQuery Select(params object[] projections)
        {
            return new DynamicQuery(projections) { Root = Root, Target = Target, Filter = Filter, Sorts = Sorts };
        }

        internal EntityCollection<T> Fetch(InMemoryStore store)
        {
            var result = new EntityCollection<T>();
            foreach (var root in Rows(store).Select(r => r.Entities[Root]).Distinct())
            {
                var entity = new T();
                entity.Load(root);
                result.Add(entity);
            }
            foreach (var path in paths)
            {
                path.Fetch(store, result.Cast<EntityBase2>().ToList());
            }
            return result;
        }
    }

    public class DynamicQuery : QueryBase
    {
        private object[] projections;

        public DynamicQuery(params object[] projections)
        {
            this.projections = projections;
        }

        public DynamicQuery Select(params object[] fields)
        {
            projections = fields;
            return this;
        }

        public DynamicQuery Where(IPredicate predicate)
        {
            AddFilter(predicate);
            return this;
        }

        // Rows of the projected values: fields and expressions give their value, predicates their truth.
        internal List<object[]> Fetch(InMemoryStore store, IPredicate extra = null)
        {
            return Rows(store, extra).Select(r => projections.Select(p => p is IPredicate
                ? Predicate.Holds((IPredicate)p, r)
                : Expression.ValueOf(p, r)).ToArray()).ToList();
        }
    }

    public static class QuerySpecExtensions
    {
        public static Predicate Or(this IPredicate left, IPredicate right)
        {
            return Predicate.Combine(left, true, right);
        }

        public static Predicate And(this IPredicate left, IPredicate right)
        {
            return Predicate.Combine(left, false, right);
        }

        public static Predicate Equal(this EntityField2 field, object value)
        {
            return field == value;
        }

        public static Predicate IsNull(this EntityField2 field)
        {
            return field == null;
        }

        public static Predicate IsNotNull(this EntityField2 field)
        {
            return field != null;
        }

        public static Predicate Contains(this EntityField2 field, string pattern)
        {
            return Like(field, v => v.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static Predicate Contains(this Expression expression, string pattern)
        {
            return Like(expression, v => v.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static Predicate StartsWith(this EntityField2 field, string pattern)
        {
            return Like(field, v => v.StartsWith(pattern, StringComparison.OrdinalIgnoreCase));
        }

        public static Predicate EndsWith(this EntityField2 field, string pattern)
        {
            return Like(field, v => v.EndsWith(pattern, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Matching here always ignores case by ordinal comparison, whereas LLBLGen Pro emits SQL
        /// LIKE, whose case sensitivity follows the database collation.
        /// </summary>
        private static Predicate Like(object source, Func<string, bool> test)
        {
            return new Predicate(row =>
            {
                var value = Expression.ValueOf(source, row);
                return value != null && test(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            });
        }

        public static SortClause Ascending(this EntityField2 field)
        {
            return new SortClause(field, false);
        }

        public static SortClause Descending(this EntityField2 field)
        {
            return new SortClause(field, true);
        }

        public static Predicate Any(this DynamicQuery query)
        {
            return AllAnyPredicateProducers.Any(query, null);
        }
    }

    public static class AllAnyPredicateProducers
    {
        public static Predicate Any(QueryBase query, IPredicate filter)
        {
            return new Predicate(row => query.Rows(row.Store, filter).Count > 0);
        }
    }

    public static class InPredicateProducers
    {
        public static Predicate In<T>(this EntityField2 field, params T[] values)
        {
            return field == values;
        }

        public static Predicate In(EntityField2 field, DynamicQuery query)
        {
            return new Predicate(row => query.Fetch(row.Store).Any(v => ValueConvert.Compare(row.Get(field), v[0]) == 0));
        }

        // Multi-field IN: each value's property named by a field's alias (Item1, Item2, ...) against that field.
        public static Predicate In(IEntityField2[] fields, IEnumerable values)
        {
            var tuples = values.Cast<object>().ToList();
            return new Predicate(row => tuples.Any(t => fields.All(f =>
                ValueConvert.Compare(row.Get(f), t.GetType().GetProperty(f.Alias).GetValue(t)) == 0)));
        }
    }
}
