/*
 * Reads, checks and changes bank feed rules and the rows that point at them: rule accounts,
 * allocations, conditions and business events. Read methods open their own HuxleyAdapter on the
 * context's connection and dispose it before returning. Methods that take id arrays query the ids
 * one block at a time and gather the results. Write methods only queue work on the context's
 * UnitOfWork, so nothing reaches the database until the caller commits that unit of work.
 */
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.FactoryClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.HelperClasses;
using VALNEVIK.Huxley.Domain.LLBLGen.RelationClasses;
using VALNEVIK.Huxley.Utilities.Collections;
using SD.LLBLGen.Pro.ORMSupportClasses;
using SD.LLBLGen.Pro.QuerySpec;
using SD.LLBLGen.Pro.QuerySpec.Adapter;
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Utilities;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;

namespace VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds
{
    public class BankFeedRuleRepository : IBankFeedRuleRepository
    {
        /// <summary>
        /// Only rules with a matching condition row come back, because the query starts from an
        /// inner join to conditions; each rule carries its rule accounts, and each rule account
        /// carries its Account.
        /// </summary>
        public IEnumerable<ISAPIBankFeedRule> GetAllRulesWithAccounts(IAdapterContext context)
        {
            var getRulesQuery = new QueryFactory().BankFeedRule.From(QueryTarget.InnerJoin(BankFeedRuleEntity.Relations.BankFeedRuleConditionEntityUsingBankFeedRuleId))
                .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleAccounts
                    .WithSubPath(BankFeedRuleAccountEntity.PrefetchPathAccount));

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // FetchQueryEntity runs the query here, so the rows are loaded before the using
                // block disposes the adapter.
                return adapter.FetchQueryEntity(getRulesQuery);
            }
        }

        public IEnumerable<IBankFeedRule> GetRuleByIdWithAccountsAllocationsConditions(IAdapterContext context, int[] ruleIds)
        {
            var rules = new List<IBankFeedRule>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var blockSize = adapter.ParameterBlockSize;
                // The ids are split by the adapter's ParameterBlockSize so that no single query
                // gets the whole array as parameters.
                var idBlocks = ruleIds.Split(blockSize);

                foreach (var idBlock in idBlocks)
                {
                    // Comparing RecordId with the block matches any id in it; each rule comes with
                    // its accounts, allocations and conditions, but not the accounts' Account
                    // entities.
                    var getRulesQuery = new QueryFactory().BankFeedRule
                        .Where(BankFeedRuleFields.RecordId == idBlock)
                        .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleAccounts)
                        .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleAllocations)
                        .WithPath(BankFeedRuleEntity.PrefetchPathBankFeedRuleConditions);

                    rules.AddRange(adapter.FetchQueryEntity(getRulesQuery));
                }   
            }
            
            return rules;
        }

        public IBankFeedRule GetItemByName(IAdapterContext context, string ruleName)
        {
            // Nothing orders the query, so if several rules share a name, which one FetchFirst
            // returns is not fixed.
            var query = new QueryFactory().BankFeedRule.Where(BankFeedRuleFields.Name == ruleName);
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchFirst(query);
            }
        }
        public bool HasReferencedToCategory(IAdapterContext context, int categoryId)
        {
            var factory = new QueryFactory();
            var anchorQuery = factory.BankFeedRule.Select(BankFeedRuleFields.RecordId);
            anchorQuery.Where(
                BankFeedRuleFields.CategoryId == categoryId);
            // The outer query selects only whether the anchor query has any row, so the database
            // returns one boolean instead of the matching ids.
            var query = factory.Create().Select(anchorQuery.Any());
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // A null scalar is read as false, so a missing result means no reference.
                return adapter.FetchScalar<bool?>(query) ?? false;
            }
        }
        public void RemoveCategoryReferenced(IAdapterContext context, int categoryId)
        {
            // The entity is only a template: setting CategoryId to null marks that one field as
            // changed, and the direct update writes only that field to every matching row.
            var entityRemovedCategory = new BankFeedRuleEntity()
            {
                CategoryId = null
            };

            var predicateRemovedCategory = new RelationPredicateBucket();
            predicateRemovedCategory.PredicateExpression.Add(BankFeedRuleFields.CategoryId == categoryId);
            // The update is queued, not run; for example, with categoryId 7, every rule whose
            // CategoryId is 7 gets a null CategoryId when the unit of work commits.
            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(entityRemovedCategory, predicateRemovedCategory);
        }
        public bool HasReferencedToJob(IAdapterContext context, int jobId)
        {
            var factory = new QueryFactory();
            var anchorQuery = factory.BankFeedRuleAllocation.Select(BankFeedRuleAllocationFields.RecordId);
            anchorQuery.Where(
                BankFeedRuleAllocationFields.JobId == jobId);
            // Same pattern as HasReferencedToCategory, but it checks rule allocations by JobId.
            var query = factory.Create().Select(anchorQuery.Any());
            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                return adapter.FetchScalar<bool?>(query) ?? false;
            }
        }
        public void RemoveJobReferenced(IAdapterContext context, int jobId)
        {
            var entityRemovedJob = new BankFeedRuleAllocationEntity()
            {
                JobId = null
            };

            var predicateRemovedJob = new RelationPredicateBucket();
            predicateRemovedJob.PredicateExpression.Add(BankFeedRuleAllocationFields.JobId == jobId);
            // Like RemoveCategoryReferenced, this is queued and clears JobId on every allocation
            // that uses the job when the unit of work commits.
            context.UnitOfWork.AddUpdateEntitiesDirectlyCall(entityRemovedJob, predicateRemovedJob);
        }

        /// <summary>
        /// Returns the subset of the given bank feed account ids whose AccountId appears in at
        /// least one rule account; for example, with ids [5, 6], where only account 5's AccountId
        /// is used by a rule, the result is [5].
        /// </summary>
        public int[] HasBankAccount(IAdapterContext context, int[] bankFeedAccountIds)
        {
            var bankFeedAccountIdsWithRule = new List<int>();

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                var blockSize = adapter.ParameterBlockSize;
                foreach (var idBlock in bankFeedAccountIds.Split(blockSize))
                {
                    var factory = new QueryFactory();
                    // This subquery is used as the IN list in the predicate below, so the database
                    // does the match without loading rule accounts.
                    var ruleAccountIds = factory.BankFeedRuleAccount.Select(BankFeedRuleAccountFields.AccountId);
                    var query = factory.BankFeedAccount
                        .Where(BankFeedAccountFields.RecordId == idBlock)
                        .AndWhere(InPredicateProducers.In(BankFeedAccountFields.AccountId, ruleAccountIds))
                        .Select(BankFeedAccountFields.RecordId);

                    // Each result row holds only the selected RecordId, at index 0.
                    bankFeedAccountIdsWithRule.AddRange(adapter.FetchQuery(query).Select(row => (int)row[0]));
                }
            }

            return bankFeedAccountIdsWithRule.ToArray();
        }

        public IEnumerable<int> GetBusinessEventWithRuleId(IAdapterContext context, int ruleId)
        {
            var query = new QueryFactory().BusinessEvent
                .Where(BusinessEventFields.BfcreationRuleId == ruleId)
                .Select(BusinessEventFields.RecordId);

            using (var adapter = new HuxleyAdapter(context.DbConnection))
            {
                // ToList materializes the ids before the adapter is disposed; a lazy sequence
                // would read from a closed adapter.
                return adapter.FetchQuery(query).Select(row => (int)row[0]).ToList();
            }
        }

        public void DeleteRules(IAdapterContext context, int[] ruleIds)
        {
            // An empty array is rejected instead of queuing deletes with an empty IN list.
            if (ruleIds.Length == 0)
            {
                throw new ArgumentOutOfRangeException("ruleIds", "ruleIds should not be empty");
            }
            // The child tables are queued before the rule table, so the rows that reference a rule
            // by BankFeedRuleId come first and the rules themselves are deleted last.
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedRuleAccountEntity),
                new RelationPredicateBucket(BankFeedRuleAccountFields.BankFeedRuleId.In(ruleIds)));
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedRuleAllocationEntity),
                new RelationPredicateBucket(BankFeedRuleAllocationFields.BankFeedRuleId.In(ruleIds)));
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedRuleConditionEntity),
                new RelationPredicateBucket(BankFeedRuleConditionFields.BankFeedRuleId.In(ruleIds)));
            context.UnitOfWork.AddDeleteEntitiesDirectlyCall(typeof(BankFeedRuleEntity),
                new RelationPredicateBucket(BankFeedRuleFields.RecordId.In(ruleIds)));
        }

        public void SaveBankFeedRule(IAdapterContext context, IBankFeedRule bankFeedRule)
        {
            // The cast requires the rule passed in to be a BankFeedRuleEntity; any other
            // IBankFeedRule implementation throws InvalidCastException.
            var bankFeedRuleEntity = (BankFeedRuleEntity)bankFeedRule;
            // Entities removed from each child collection are queued for deletion; if they were
            // not, removing them in memory would leave their rows in the database.
            context.UnitOfWork.AddForDelete(bankFeedRuleEntity.BankFeedRuleAccounts.RemovedEntitiesTracker);
            context.UnitOfWork.AddForDelete(bankFeedRuleEntity.BankFeedRuleAllocations.RemovedEntitiesTracker);
            context.UnitOfWork.AddForDelete(bankFeedRuleEntity.BankFeedRuleConditions.RemovedEntitiesTracker);
            // The two true flags ask LLBLGen to refetch after saving and to save recursively, so
            // new or changed accounts, allocations and conditions are saved together with the
            // rule.
            context.UnitOfWork.AddForSave(bankFeedRule, true, true);
        }
    }
}
