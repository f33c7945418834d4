// Stand-in for LLBLGen Pro's entity runtime: entities keep their values in Fields, keyed by field name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    public interface IEntity2
    {
    }

    public abstract class EntityBase2 : IEntity2
    {
        private readonly Dictionary<string, KeyValuePair<EntityRelation, object>> related = new Dictionary<string, KeyValuePair<EntityRelation, object>>();

        protected EntityBase2(params string[] fieldNames)
        {
            Fields = new EntityFields2(NameOf(GetType()), new[] { "RecordId" }.Concat(fieldNames));
            IsNew = true;
        }

        public EntityFields2 Fields { get; private set; }

        public bool IsNew { get; internal set; }

        internal IEnumerable<KeyValuePair<EntityRelation, object>> Related
        {
            get { return related.Values.ToList(); }
        }

        internal static string NameOf(Type type)
        {
            return type.Name.EndsWith("Entity") ? type.Name.Substring(0, type.Name.Length - 6) : type.Name;
        }

        protected T GetValue<T>(string fieldName)
        {
            return ValueConvert.To<T>(Fields[fieldName].CurrentValue);
        }

        protected void SetValue(string fieldName, object value)
        {
            Fields[fieldName].CurrentValue = value;
            Fields[fieldName].IsChanged = true;
        }

        protected T GetRelatedEntity<T>(EntityRelation relation) where T : EntityBase2
        {
            related.TryGetValue(relation.MappedFieldName, out var value);
            return (T)value.Value;
        }

        protected void SetRelatedEntity(EntityRelation relation, EntityBase2 value)
        {
            SetRelated(relation, value);
        }

        protected EntityCollection<T> GetRelatedCollection<T>(EntityRelation relation) where T : EntityBase2
        {
            return (EntityCollection<T>)GetCollection(relation, typeof(T));
        }

        internal void SetRelated(EntityRelation relation, object value)
        {
            related[relation.MappedFieldName] = new KeyValuePair<EntityRelation, object>(relation, value);
        }

        internal IEntityCollectionCore GetCollection(EntityRelation relation, Type entityType)
        {
            if (!related.ContainsKey(relation.MappedFieldName))
            {
                SetRelated(relation, Activator.CreateInstance(typeof(EntityCollection<>).MakeGenericType(entityType)));
            }
            return (IEntityCollectionCore)related[relation.MappedFieldName].Value;
        }

        internal void Load(Dictionary<string, object> row)
        {
            foreach (var field in Fields)
            {
                row.TryGetValue(field.Name, out var value);
                field.CurrentValue = value;
                field.IsChanged = false;
            }
            IsNew = false;
        }
    }

    public class EntityFields2 : IEnumerable<EntityField2>
    {
        private readonly Dictionary<string, EntityField2> fields = new Dictionary<string, EntityField2>();

        internal EntityFields2(string entityName, IEnumerable<string> names)
        {
            foreach (var name in names)
            {
                fields[name] = new EntityField2(name, entityName);
            }
        }

        public EntityField2 this[string name]
        {
            get { return fields[name]; }
        }

        public IEnumerator<EntityField2> GetEnumerator()
        {
            return fields.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IEntityCollection2 : IEnumerable
    {
    }

    internal interface IEntityCollectionCore : IEntityCollection2
    {
        Type EntityType { get; }

        void AddEntity(EntityBase2 entity);
    }

    public class EntityCollection<T> : Collection<T>, IEntityCollectionCore where T : EntityBase2
    {
        private EntityCollection<T> removedEntitiesTracker;

        /// <summary>
        /// In this stub the tracker is created on first read, and RemoveItem always adds the
        /// removed entity to it, so every removal is tracked. In LLBLGen Pro the property is null
        /// until a collection is assigned, and removals are tracked only after that.
        /// </summary>
        public EntityCollection<T> RemovedEntitiesTracker
        {
            get { return removedEntitiesTracker ?? (removedEntitiesTracker = new EntityCollection<T>()); }
        }

        Type IEntityCollectionCore.EntityType
        {
            get { return typeof(T); }
        }

        void IEntityCollectionCore.AddEntity(EntityBase2 entity)
        {
            Add((T)entity);
        }

        protected override void RemoveItem(int index)
        {
            RemovedEntitiesTracker.Add(this[index]);
            base.RemoveItem(index);
        }
    }

    internal static class ValueConvert
    {
        public static T To<T>(object value)
        {
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type));
        }

        public static bool IsNumber(object value)
        {
            return value is Enum || value is int || value is long || value is decimal || value is double
                || value is short || value is byte || value is float;
        }

        // Compares two stored values as SQL Server would: null compares to nothing, text without case.
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null || a is DBNull || b is DBNull)
            {
                return null;
            }
            if (IsNumber(a) || IsNumber(b))
            {
                decimal x, y;
                if (!TryNumber(a, out x) || !TryNumber(b, out y))
                {
                    return null;
                }
                return x.CompareTo(y);
            }
            if (a is string || b is string)
            {
                return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.OrdinalIgnoreCase);
            }
            return Comparer.Default.Compare(a, b);
        }

        private static bool TryNumber(object value, out decimal number)
        {
            if (value is string text)
            {
                return decimal.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out number);
            }
            number = value is Enum ? Convert.ToInt64(value) : Convert.ToDecimal(value);
            return IsNumber(value);
        }
    }
}
