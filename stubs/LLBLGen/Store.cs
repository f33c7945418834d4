// Stand-in for LLBLGen Pro's adapter and unit of work, over an in-memory database: one store per
// connection string, shared by every adapter on that string in the process.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SD.LLBLGen.Pro.ORMSupportClasses
{
    internal class InMemoryStore
    {
        private static readonly ConcurrentDictionary<string, InMemoryStore> Stores = new ConcurrentDictionary<string, InMemoryStore>();
        private readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>();
        private readonly Dictionary<string, int> identities = new Dictionary<string, int>();

        public static InMemoryStore For(string connectionString)
        {
            return Stores.GetOrAdd(connectionString ?? string.Empty, _ => new InMemoryStore());
        }

        public object Sync { get; } = new object();

        public List<Dictionary<string, object>> Table(string entityName)
        {
            List<Dictionary<string, object>> table;
            if (!tables.TryGetValue(entityName, out table))
            {
                tables[entityName] = table = new List<Dictionary<string, object>>();
            }
            return table;
        }

        // The rows of one entity's table that pass the filter.
        public List<QueryRow> Rows(string entityName, IPredicate filter = null)
        {
            return Table(entityName).ToList()
                .Select(r => new QueryRow(this, new Dictionary<string, Dictionary<string, object>> { { entityName, r } }))
                .Where(r => Predicate.Holds(filter, r)).ToList();
        }

        public Dictionary<string, object> Find(EntityBase2 entity)
        {
            // Rows are matched on a field named RecordId alone; LLBLGen's adapter locates a row by
            // the entity's primary key fields, whatever they are named.
            var id = entity.Fields["RecordId"].CurrentValue;
            return Table(EntityBase2.NameOf(entity.GetType())).FirstOrDefault(r => Equals(r["RecordId"], id));
        }

        // Inserts a new entity (the identity gives its RecordId) or writes the changed fields of a fetched one.
        public void Write(EntityBase2 entity)
        {
            var name = EntityBase2.NameOf(entity.GetType());
            if (entity.IsNew)
            {
                // Each entity name gets its own counter in this store, starting at 1, unlike
                // LLBLGen, which reads back the identity value the database generated.
                identities.TryGetValue(name, out var id);
                identities[name] = ++id;
                entity.Fields["RecordId"].CurrentValue = id;
                foreach (var field in entity.Fields.Where(f => f.CurrentValue == null))
                {
                    // A NOT NULL column left unset takes its type's default, as a database default would give it.
                    var type = entity.GetType().GetProperty(field.Name)?.PropertyType;
                    field.CurrentValue = type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
                }
                Table(name).Add(entity.Fields.ToDictionary(f => f.Name, f => f.CurrentValue));
            }
            else
            {
                var row = Find(entity);
                foreach (var field in entity.Fields.Where(f => f.IsChanged && row != null))
                {
                    row[field.Name] = field.CurrentValue;
                }
            }
            foreach (var field in entity.Fields)
            {
                field.IsChanged = false;
            }
            entity.IsNew = false;
        }
    }

    public interface IDataAccessAdapter : IDisposable
    {
    }

    public abstract class DataAccessAdapterBase : IDataAccessAdapter
    {
        protected DataAccessAdapterBase(string connectionString)
        {
            Store = InMemoryStore.For(connectionString);
        }

        internal InMemoryStore Store { get; private set; }

        /// <summary>
        /// A null filter bucket throws here when its PredicateExpression is read; LLBLGen's adapter
        /// accepts null and fetches every row of the entity.
        /// </summary>
        public void FetchEntityCollection(IEntityCollection2 collectionToFill, IRelationPredicateBucket filterBucket)
        {
            var collection = (IEntityCollectionCore)collectionToFill;
            var name = EntityBase2.NameOf(collection.EntityType);
            lock (Store.Sync)
            {
                foreach (var row in Store.Rows(name, filterBucket.PredicateExpression))
                {
                    var entity = (EntityBase2)Activator.CreateInstance(collection.EntityType);
                    entity.Load(row.Entities[name]);
                    collection.AddEntity(entity);
                }
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub; LLBLGen's adapter closes and releases its open
        /// connection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public interface IUnitOfWork2
    {
        void AddForSave(IEntity2 entityToSave, bool refetch = false, bool recurse = true);

        void AddForDelete(IEntityCollection2 entitiesToDelete);

        void AddUpdateEntitiesDirectlyCall(IEntity2 entityWithNewValues, IRelationPredicateBucket filterBucket);

        void AddDeleteEntitiesDirectlyCall(Type typeOfEntity, IRelationPredicateBucket filterBucket);

        void Commit(IDataAccessAdapter adapterToUse, bool autoCommit);
    }

    public class UnitOfWork2 : IUnitOfWork2
    {
        private readonly List<Tuple<EntityBase2, bool>> saves = new List<Tuple<EntityBase2, bool>>();
        private readonly List<Tuple<EntityBase2, IRelationPredicateBucket>> directUpdates = new List<Tuple<EntityBase2, IRelationPredicateBucket>>();
        private readonly List<EntityBase2> deletes = new List<EntityBase2>();
        private readonly List<Tuple<Type, IRelationPredicateBucket>> directDeletes = new List<Tuple<Type, IRelationPredicateBucket>>();

        public void AddForSave(IEntity2 entityToSave, bool refetch = false, bool recurse = true)
        {
            // The refetch flag is ignored; with refetch true LLBLGen reloads the entity from the
            // database after saving it.
            saves.Add(Tuple.Create((EntityBase2)entityToSave, recurse));
        }

        public void AddForDelete(IEntityCollection2 entitiesToDelete)
        {
            deletes.AddRange(entitiesToDelete.Cast<EntityBase2>());
        }

        public void AddUpdateEntitiesDirectlyCall(IEntity2 entityWithNewValues, IRelationPredicateBucket filterBucket)
        {
            directUpdates.Add(Tuple.Create((EntityBase2)entityWithNewValues, filterBucket));
        }

        public void AddDeleteEntitiesDirectlyCall(Type typeOfEntity, IRelationPredicateBucket filterBucket)
        {
            directDeletes.Add(Tuple.Create(typeOfEntity, filterBucket));
        }

        // Runs the queued work in LLBLGen's order: saves, direct updates, deletes, direct deletes.
        public void Commit(IDataAccessAdapter adapterToUse, bool autoCommit)
        {
            // autoCommit is ignored and nothing is rolled back, so an exception partway through
            // leaves the earlier writes in the store; LLBLGen runs the commit inside a transaction
            // and rolls it back on failure.
            var store = ((DataAccessAdapterBase)adapterToUse).Store;
            lock (store.Sync)
            {
                var saved = new HashSet<EntityBase2>();
                foreach (var save in saves)
                {
                    Save(store, save.Item1, save.Item2, saved);
                }
                foreach (var update in directUpdates)
                {
                    var name = EntityBase2.NameOf(update.Item1.GetType());
                    var changed = update.Item1.Fields.Where(f => f.IsChanged).ToList();
                    foreach (var row in Matching(store, name, update.Item2))
                    {
                        changed.ForEach(f => row[f.Name] = f.CurrentValue);
                    }
                }
                foreach (var entity in deletes)
                {
                    store.Table(EntityBase2.NameOf(entity.GetType())).Remove(store.Find(entity));
                }
                foreach (var delete in directDeletes)
                {
                    var name = EntityBase2.NameOf(delete.Item1);
                    foreach (var row in Matching(store, name, delete.Item2))
                    {
                        store.Table(name).Remove(row);
                    }
                }
            }
        }

        private static List<Dictionary<string, object>> Matching(InMemoryStore store, string name, IRelationPredicateBucket filter)
        {
            return store.Rows(name, filter.PredicateExpression).Select(r => r.Entities[name]).ToList();
        }

        // A recursive save saves new many-to-one parents first and sets the FK, then the child collections.
        private static void Save(InMemoryStore store, EntityBase2 entity, bool recurse, HashSet<EntityBase2> saved)
        {
            if (!saved.Add(entity))
            {
                return;
            }
            var related = recurse ? entity.Related.ToList() : new List<KeyValuePair<EntityRelation, object>>();
            foreach (var parent in related.Where(r => r.Key.TypeOfRelation == RelationType.ManyToOne && r.Value != null))
            {
                var parentEntity = (EntityBase2)parent.Value;
                if (parentEntity.IsNew)
                {
                    Save(store, parentEntity, true, saved);
                }
                SetForeignKey(entity, parent.Key, parentEntity);
            }
            store.Write(entity);
            foreach (var children in related.Where(r => r.Key.TypeOfRelation == RelationType.OneToMany))
            {
                foreach (EntityBase2 child in (IEnumerable)children.Value)
                {
                    SetForeignKey(child, children.Key, entity);
                    Save(store, child, true, saved);
                }
            }
        }

        private static void SetForeignKey(EntityBase2 child, EntityRelation relation, EntityBase2 parent)
        {
            var field = child.Fields[relation.FkField.Name];
            var key = parent.Fields[relation.PkField.Name].CurrentValue;
            if (!Equals(field.CurrentValue, key))
            {
                field.CurrentValue = key;
                field.IsChanged = true;
            }
        }
    }
}
