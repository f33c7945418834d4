/*
 * Queues business objects, singly or as a sequence, on an LLBLGen unit of work by casting each one
 * to IEntity2. By default refetch is off and recurse is on.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using SD.LLBLGen.Pro.ORMSupportClasses;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities
{
    public static class UnitOfWorkExtensions
    {
        public static void AddForSave(this IUnitOfWork2 unitOfWork, IBusinessObject item, bool refetch = false, bool recurse = true)
        {
            unitOfWork.AddForSave((IEntity2)item, refetch, recurse);
        }

        /// <summary>
        /// An element that is not an IEntity2 makes the cast throw, and the items before it stay
        /// queued.
        /// </summary>
        public static void AddForSave<T>(this IUnitOfWork2 unitOfWork, IEnumerable<T> items, bool refetch = false, bool recurse = true)
        {
            foreach (var item in items)
            {
                unitOfWork.AddForSave((IEntity2)item, refetch, recurse);
            }
        }

        public static void AddEntityForSave(this IUnitOfWork2 unitOfWork, IEntity2 entity)
        {
            unitOfWork.AddForSave(entity);
        }
    }
}
