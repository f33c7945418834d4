/*
 * Read-only matching filter with an optional account id and start and end dates.
 */
using System;

namespace VALNEVIK.Huxley.API.Services.BankFeeds
{
    public interface IBankFeedsMatchTransactionFilter
    {
        int? AccountId { get; }

        DateTime StartDate { get; }

        DateTime EndDate { get; }
    }
}
