/*
 * Read-write feed transaction: parent event id, translator id, date, amount, description, text
 * field, note, and Status kept as an int that Program fills from FeedTransactionStatus.
 */
using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.Domain.LLBLGen.API
{
    public interface ISAPIBankFeedTransaction : IBusinessObject
    {
        int BankFeedEventId { get; set; }

        string TranslatorTransactionId { get; set; }

        DateTime Date { get; set; }

        decimal Amount { get; set; }

        string Description { get; set; }

        string TextField { get; set; }

        int Status { get; set; }

        string Note { get; set; }
    }
}
