/*
 * Feed account record with optional bank and ledger account links, a translator account id, and an
 * optional closing balance with its date.
 */
using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedAccount : IBusinessObject
    {
        int? BankId { get; set; }

        int? AccountId { get; set; }

        string TranslatorAccountId { get; set; }

        decimal? ClosingBalance { get; set; }

        DateTime? ClosingBalanceDate { get; set; }
    }
}
