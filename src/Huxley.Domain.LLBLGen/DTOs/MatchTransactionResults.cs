/*
 * Plain result types that implement the read-only BankFeeds match interfaces: a transaction with
 * its journal lines, a candidate journal line, a transaction with an allocatable business event, a
 * transfer match, and a payment's invoice numbers. Each adds the public setters that its interface
 * lacks, so that a query can fill it property by property.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;

namespace VALNEVIK.Huxley.Domain.LLBLGen.DTOs
{
    public class MatchBankTransactionsWithJournalLines : IMatchBankTransactionsWithJournalLines
    {
        public int BankFeedTransactionId { get; set; }

        /// <summary>
        /// Not initialised, so it stays null until assigned; Program passes it directly to
        /// string.Join.
        /// </summary>
        public IList<int> JournalLineIds { get; set; }
    }

    public class BankFeedMatchJournalLine : IBankFeedMatchJournalLine
    {
        public int JournalLineId { get; set; }

        public decimal Amount { get; set; }

        public string JournalLineDescription { get; set; }

        public string JournalTransactionDescription { get; set; }

        public DateTime DateOccurred { get; set; }

        public int BusinessEventId { get; set; }
    }

    public class MatchBankTransactionWithAllocatableBusinessEvent : IMatchBankTransactionWithAllocatableBusinessEvent
    {
        public int BankFeedTransactionId { get; set; }

        public int BusinessEventId { get; set; }
    }

    public class MatchBankFeedTransactionsWithTransferEvents : IMatchBankFeedTransactionsWithTransferEvents
    {
        public int BankFeedTransactionId { get; set; }

        public int BusinessEventId { get; set; }

        public int JournalLineId { get; set; }
    }

    public class InvoiceNumbersFromPayment : IInvoiceNumbersFromPayment
    {
        public int PaymentEventId { get; set; }

        /// <summary>
        /// Not initialised, so it stays null until assigned.
        /// </summary>
        public IList<string> InvoiceNumbers { get; set; }
    }
}
