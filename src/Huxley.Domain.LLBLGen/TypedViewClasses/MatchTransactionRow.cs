using System;

namespace VALNEVIK.Huxley.Domain.LLBLGen.TypedViewClasses
{
    // One candidate pair the matching rules test: an unmatched bank feed transaction beside an unmatched journal line.
    public class MatchTransactionRow
    {
        public DateTime Date { get; set; }

        public string BankTransactionDescription { get; set; }

        public int JournalLineId { get; set; }

        public decimal JournalLineAmount { get; set; }

        public string JournalLineDescription { get; set; }

        public string JournalTransactionDescription { get; set; }

        public DateTime? JournalTransactionDateOccurred { get; set; }
    }
}
