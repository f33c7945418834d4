/*
 * Read-only description, date and amount of an existing feed transaction.
 */
using System;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IExistingBankFeedTransaction
    {
        string Description { get; }

        DateTime Date { get; }

        decimal Amount { get; }
    }
}
