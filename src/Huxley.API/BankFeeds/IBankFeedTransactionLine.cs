/*
 * Read-only feed transaction row with its id, date, amount and description.
 */
using System;

namespace VALNEVIK.Huxley.API.BankFeeds
{
    public interface IBankFeedTransactionLine
    {
        int Id { get; }

        DateTime Date { get; }

        decimal Amount { get; }

        string Description { get; }
    }
}
