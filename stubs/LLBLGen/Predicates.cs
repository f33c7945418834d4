// Stand-in for LLBLGen Pro's fields, predicates and expressions: a predicate is a test of one joined row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    // One joined row: entity name -> stored values (null where a left join found nothing).
    internal class QueryRow
    {
        public QueryRow(InMemoryStore store, Dictionary<string, Dictionary<string, object>> entities)
        {
            Store = store;
            Entities = entities;
        }

        public InMemoryStore Store { get; private set; }

        public Dictionary<string, Dictionary<string, object>> Entities { get; private set; }

        public object Get(IEntityField2 field)
        {
            Dictionary<string, object> values;
            object value;
            return Entities.TryGetValue(field.ContainingObjectName, out values) && values != null
                && values.TryGetValue(field.Name, out value) ? value : null;
        }
    }

    internal interface IValueSource
    {
        object ValueIn(QueryRow row);
    }

    public interface IEntityField2
    {
        string Name { get; }

        string ContainingObjectName { get; }

        string Alias { get; }

        void ForcedCurrentValueWrite(object value, object dbValue);
    }

    public class EntityField2 : IEntityField2, IValueSource
    {
        public EntityField2(string name, string containingObjectName)
        {
            Name = name;
            ContainingObjectName = containingObjectName;
        }

        public string Name { get; private set; }

        public string ContainingObjectName { get; private set; }

        public string Alias { get; private set; }

        public object CurrentValue { get; internal set; }

        public bool IsChanged { get; internal set; }

        public IEntityField2 As(string alias)
        {
            return new EntityField2(Name, ContainingObjectName) { Alias = alias };
        }

        /// <summary>
        /// The dbValue argument is ignored, so only CurrentValue is set; LLBLGen's field also keeps
        /// the given value as its DbValue.
        /// </summary>
        public void ForcedCurrentValueWrite(object value, object dbValue)
        {
            CurrentValue = value;
        }

        object IValueSource.ValueIn(QueryRow row)
        {
            return row.Get(this);
        }

        public static Predicate operator ==(EntityField2 field, object value)
        {
            if (value == null || value is DBNull)
            {
                return new Predicate(row => row.Get(field) == null);
            }
            if (value is IEnumerable && !(value is string))
            {
                var values = ((IEnumerable)value).Cast<object>().ToList();
                return new Predicate(row => values.Any(v => ValueConvert.Compare(row.Get(field), v) == 0));
            }
            return Compare(field, value, c => c == 0);
        }

        public static Predicate operator !=(EntityField2 field, object value)
        {
            if (value == null || value is DBNull)
            {
                return new Predicate(row => row.Get(field) != null);
            }
            return Compare(field, value, c => c != 0);
        }

        public static Predicate operator >=(EntityField2 field, object value)
        {
            return Compare(field, value, c => c >= 0);
        }

        public static Predicate operator <=(EntityField2 field, object value)
        {
            return Compare(field, value, c => c <= 0);
        }

        public static Predicate operator >(EntityField2 field, object value)
        {
            return Compare(field, value, c => c > 0);
        }

        public static Predicate operator <(EntityField2 field, object value)
        {
            return Compare(field, value, c => c < 0);
        }

        internal static Predicate Compare(IValueSource source, object value, Func<int, bool> accept)
        {
            return new Predicate(row =>
            {
                var result = ValueConvert.Compare(source.ValueIn(row), value);
                return result.HasValue && accept(result.Value);
            });
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public enum ExOp
    {
        Add
    }

    // A computed value over a row: left added to right as text, where each side is a field, an expression or a constant.
    public class Expression : IValueSource
    {
        private readonly object left;
        private readonly object right;

        public Expression(object left, ExOp op, object right)
        {
            this.left = left;
            this.right = right;
        }

        object IValueSource.ValueIn(QueryRow row)
        {
            var a = ValueOf(left, row);
            var b = ValueOf(right, row);
            if (a == null || b == null)
            {
                return null;
            }
            // Both sides are turned into text and joined, so the constants 1 and 2 give "12";
            // LLBLGen emits SQL addition here, which for numeric columns gives 3.
            return Convert.ToString(a, CultureInfo.InvariantCulture) + Convert.ToString(b, CultureInfo.InvariantCulture);
        }

        internal static object ValueOf(object operand, QueryRow row)
        {
            var source = operand as IValueSource;
            return source != null ? source.ValueIn(row) : operand;
        }
    }

    public interface IPredicate
    {
    }

    public class Predicate : IPredicate
    {
        private readonly Func<QueryRow, bool?> test;

        internal Predicate(Func<QueryRow, bool?> test)
        {
            this.test = test;
        }

        internal Predicate(Func<QueryRow, bool> test)
        {
            this.test = row => test(row);
        }

        protected Predicate()
        {
        }

        // null: the predicate is empty and adds nothing wherever it stands.
        internal virtual bool? Evaluate(QueryRow row)
        {
            return test(row);
        }

        internal static bool? Evaluate(IPredicate predicate, QueryRow row)
        {
            return predicate == null ? null : ((Predicate)predicate).Evaluate(row);
        }

        internal static bool Holds(IPredicate predicate, QueryRow row)
        {
            return Evaluate(predicate, row) ?? true;
        }

        internal static Predicate Combine(IPredicate left, bool or, IPredicate right)
        {
            return new Predicate(row =>
            {
                var a = Evaluate(left, row);
                var b = Evaluate(right, row);
                if (a == null || b == null)
                {
                    return a ?? b;
                }
                return or ? a.Value || b.Value : a.Value && b.Value;
            });
        }

        public static Predicate operator &(Predicate left, IPredicate right)
        {
            return Combine(left, false, right);
        }
    }

    public interface IPredicateExpression : IPredicate
    {
        IPredicateExpression Add(IPredicate predicate);

        IPredicateExpression AddWithAnd(IPredicate predicate);

        IPredicateExpression AddWithOr(IPredicate predicate);
    }

    public class PredicateExpression : Predicate, IPredicateExpression
    {
        private IPredicate combined;

        public PredicateExpression()
        {
        }

        public PredicateExpression(IPredicate predicate)
        {
            combined = predicate;
        }

        public IPredicateExpression Add(IPredicate predicate)
        {
            return AddWithAnd(predicate);
        }

        public IPredicateExpression AddWithAnd(IPredicate predicate)
        {
            combined = combined == null ? predicate : Combine(combined, false, predicate);
            return this;
        }

        public IPredicateExpression AddWithOr(IPredicate predicate)
        {
            combined = combined == null ? predicate : Combine(combined, true, predicate);
            return this;
        }

        internal override bool? Evaluate(QueryRow row)
        {
            return Evaluate(combined, row);
        }
    }

    public interface IRelationPredicateBucket
    {
        IPredicateExpression PredicateExpression { get; }
    }

    public class RelationPredicateBucket : IRelationPredicateBucket
    {
        public RelationPredicateBucket()
        {
            PredicateExpression = new PredicateExpression();
        }

        public RelationPredicateBucket(IPredicate filter)
        {
            PredicateExpression = new PredicateExpression(filter);
        }

        public IPredicateExpression PredicateExpression { get; private set; }
    }
}
