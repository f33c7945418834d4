/*
 * Exercises the bank feed matching repository against its own in-memory database. Helpers save
 * feed transactions, journal lines, business events, match links and rules directly through
 * TestDb. Each test then calls repository queries with a fresh context and usually a TestFilter,
 * and compares the returned ids. Rows are built to differ from a matching row in one property at a
 * time (day, account, type, status, sign or text), so each assertion shows which property a query
 * filters on. Ids sorts results wherever a query's return order is not part of the assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;
using Xunit;

namespace VALNEVIK.Huxley.Tests
{
    // Jobs 15-20: matching bank feed transactions with the ledger.
    public class MatchTransactionRepositoryTests
    {
        /// <summary>
        /// Acc is the ledger account the queries run for. Other holds rows that must be left out
        /// for being on a different account.
        /// </summary>
        private const int Acc = 7;
        private const int Other = 8;
        /// <summary>
        /// Base date for every helper; rows are placed as day offsets from it, so day 3 means
        /// Day.AddDays(3).
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 2);
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own TestDb with its own
        /// Guid-named in-memory database and sees only the rows it saves.
        /// </summary>
        private readonly TestDb db = new TestDb();
        private readonly IMatchTransactionRepository repo = TestDb.Repo<IMatchTransactionRepository>();

        // Imported transactions (day offset, amount, text) on a bank feed account of the ledger account.
        private BankFeedTransactionEntity[] Feed(int account, params (int Day, decimal Amount, string Text)[] rows)
        {
            // Each call creates a new bank feed account on the given ledger account and hangs all
            // rows off one import event. Rows saved with Status 0 come back from the Unmatched
            // query in the tests below.
            var import = new BankFeedEventEntity { Type = BankFeedEventType.Import, BankFeedAccount = new BankFeedAccountEntity { AccountId = account } };
            var transactions = rows.Select(r => new BankFeedTransactionEntity { Date = Day.AddDays(r.Day), Amount = r.Amount, Description = r.Text, TextField = r.Text, Status = 0 }).ToArray();
            Array.ForEach(transactions, import.BankFeedTransactions.Add);
            db.Save(import);
            return transactions;
        }

        // A journal line on the account, of an active journal transaction with a business event.
        private JournalLineEntity Line(decimal amount, string text, string memo = null, int day = 0, string type = "PaymentBusinessEvent", int account = Acc)
        {
            // The day offset moves only the journal transaction's DateOccurred, while the business
            // event stays on Day. The type parameter sets the business event type, which decides
            // whether a line is a reversal or a transfer in the queries below.
            var line = new JournalLineEntity
            {
                AccountRecordId = account, Amount = amount, Description = text,
                JournalTransaction = new JournalTransactionEntity
                {
                    Status = TransactionStatuses.Active, Description = memo, DateOccurred = Day.AddDays(day),
                    BusinessEvent = new BusinessEventEntity { Type = type, DateOccurred = Day }
                }
            };
            db.Save(line);
            return line;
        }

        /// <summary>
        /// A balanceDue of 0 makes the event count as paid in the open-balance queries. The number
        /// goes into Description, which is read back as an invoice number, and card links the event
        /// to a contact.
        /// </summary>
        private BusinessEventEntity Event(string type, decimal balanceDue, string number = null, int? card = null, int account = Acc)
        {
            var e = new BusinessEventEntity { Type = type, BalanceDue = balanceDue, Description = number, CardId = card, AccountId = account, DateOccurred = Day };
            db.Save(e);
            return e;
        }

        /// <summary>
        /// Records a journal line as matched. The tests pass transaction ids such as 1 or 99 that
        /// need not belong to a saved feed row; the link row alone keeps the line out of the
        /// unmatched results.
        /// </summary>
        private void MarkMatched(int transactionId, int journalLineId)
        {
            db.Save(new BankFeedJournalLineEntity { BankFeedTransactionId = transactionId, JournalLineId = journalLineId });
        }

        /// <summary>
        /// Sorts the ids so an assertion does not depend on the order in which a query returns its
        /// rows.
        /// </summary>
        private static int[] Ids<T>(IEnumerable<T> items, Func<T, int> id)
        {
            return items.Select(id).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void MatchesByDateAndAmount()
        {
            // Each later line differs from its feed row in one respect: b is on day 3 instead of
            // day 1, c is on Other, and d belongs to a reversal event. Only the 100 on day 0 pairs
            // up.
            var t = Feed(Acc, (0, 100m, "A"), (1, 50m, "B"), (2, 70m, "C"), (0, 20m, "D"));
            var sameDay = Line(100m, "a");
            Line(50m, "b", day: 3);
            Line(70m, "c", day: 2, account: Other);
            Line(20m, "d", day: 0, type: "ReversalBusinessEvent");

            // The range Day to Day+5 covers every row, so the exclusions come from date, account
            // and type rather than from the filter's range.
            var result = repo.GetMatchTransactionByDateAndAmountRule(db.Context(), new TestFilter { AccountId = Acc, StartDate = Day, EndDate = Day.AddDays(5) },
                new List<IMatchBankTransactionsWithJournalLines>());

            var match = Assert.Single(result);
            Assert.Equal(t[0].Id, match.BankFeedTransactionId);
            Assert.Equal(new[] { sameDay.Id }, match.JournalLineIds);
        }

        [Fact]
        public void MatchesBySettlementIdInTheLineOrTheMemo()
        {
            // Feed texts carry settlement ids, and lines carry them after "SID:" in their own text
            // or in the transaction memo. ST123 pays out 300 = sale 200 + fee 100, so one feed row
            // matches two lines. ST999 has no line, and the 40 line tagged ST555 is not taken
            // despite its equal amount.
            var t = Feed(Acc, (0, 300m, "STRIPE PAYOUT ST123"), (4, 80m, "DEPOSIT PP77"), (0, 40m, "PAYOUT ST999"));
            var sale = Line(200m, "Sale SID:ST123");
            var fee = Line(100m, "Fee SID:ST123");
            Line(40m, "Sale SID:ST555");
            // This line is on day 1 while its feed row is on day 4, yet it still matches through
            // PP77 in the memo; the filter sets no dates.
            var deposit = Line(80m, null, "VALNEVIK Deposit PP77", day: 1);
            Line(40m, null, "Online Payments ZZ11");

            var result = repo.GetMatchTransactionBySettlementIdRule(db.Context(), new TestFilter { AccountId = Acc }, new List<IMatchBankTransactionsWithJournalLines>());

            // The assertion fixes the order: matches follow the feed rows, and within the first
            // match the line ids follow save order.
            Assert.Equal(new[] { t[0].Id, t[1].Id }, result.Select(m => m.BankFeedTransactionId));
            Assert.Equal(new[] { sale.Id, fee.Id }, result[0].JournalLineIds);
            Assert.Equal(new[] { deposit.Id }, result[1].JournalLineIds);
        }

        [Fact]
        public void GetsBankTransactionLinesForMatching()
        {
            // Below, t[2] is switched to Matched; d lies on Other, and t[1] falls after the Day to
            // Day+2 range.
            var t = Feed(Acc, (0, 10m, "A"), (5, 20m, "B"), (1, 30m, "C"));
            var d = Feed(Other, (0, 40m, "D"))[0];
            t[2].Status = (int)FeedTransactionStatus.Matched;
            db.Save(t[2]);
            var context = db.Context();
            var inRange = new TestFilter { AccountId = Acc, StartDate = Day, EndDate = Day.AddDays(2) };

            // Trace: Unmatched in range on Acc leaves only t[0]. Matched with no dates set returns
            // t[2]. The All query ignores account and status filter, giving t[0], t[1] and d. The
            // by-date form keeps the two day-0 rows, t[0] and d.
            Assert.Equal(new[] { t[0].Id }, Ids(repo.GetBankTransactionLines(context, inRange, FeedTransactionStatus.Unmatched), l => l.Id));
            Assert.Equal(new[] { t[2].Id }, Ids(repo.GetBankTransactionLines(context, new TestFilter { AccountId = Acc }, FeedTransactionStatus.Matched), l => l.Id));
            Assert.Equal(new[] { t[0].Id, t[1].Id, d.Id }, Ids(repo.GetAllUnmatchedBankTransactionLines(context), l => l.Id));
            Assert.Equal(new[] { t[0].Id, d.Id }, Ids(repo.GetAllUnmatchedBankTransactionLinesByDate(context, Day, Day.AddDays(2)), l => l.Id));
        }

        [Fact]
        public void GetsJournalLinesForMatching()
        {
            // Only open qualifies for the unmatched query. The others are left out in turn as a
            // reversal, as reconciled (ReconciledDate set), as linked by MarkMatched, as being on
            // Other, and as dated day 10, past the range.
            var open = Line(10m, "line", "memo", day: 1);
            Line(11m, "reversal", type: "ReversalBusinessEvent");
            var reconciled = Line(12m, "reconciled");
            reconciled.ReconciledDate = Day;
            db.Save(reconciled);
            var matched = Line(13m, "matched");
            MarkMatched(1, matched.Id);
            var other = Line(14m, "other", account: Other);
            Line(15m, "late", day: 10);

            var unmatched = Assert.Single(repo.GetUnmatchedJournalLines(db.Context(), new TestFilter { AccountId = Acc, StartDate = Day, EndDate = Day.AddDays(2) }));
            Assert.Equal((open.Id, 10m, "line", "memo", Day.AddDays(1), open.JournalTransaction.BusinessEvent.Id),
                (unmatched.JournalLineId, unmatched.Amount, unmatched.JournalLineDescription, unmatched.JournalTransactionDescription, unmatched.DateOccurred, unmatched.BusinessEventId));
            // Both requested ids come back, including other, which has no link row, so this query
            // looks lines up by the ids given.
            Assert.Equal(new[] { matched.Id, other.Id }, Ids(repo.GetMatchedJournalLines(db.Context(), new[] { matched.Id, other.Id }), l => l.JournalLineId));
        }

        private BankFeedRuleEntity Rule(string name, BankFeedRuleType type, bool active, bool all, int? ruleAccount, int? allocation, params (BankFeedRuleCriteriaField, BankFeedRuleCriteriaMatch, string)[] conditions)
        {
            // Priority comes from the name's second character, so "R1" gets '1' (49) and the rules
            // rank in name order. ruleAccount adds one rule-account link, and allocation adds one
            // allocation line posting to that account.
            var rule = new BankFeedRuleEntity { Name = name, RuleType = type, IsActive = active, ApplyToAllAccounts = all, Priority = name[1] };
            if (ruleAccount.HasValue) rule.BankFeedRuleAccounts.Add(new BankFeedRuleAccountEntity { AccountId = ruleAccount.Value });
            if (allocation.HasValue) rule.BankFeedRuleAllocations.Add(new BankFeedRuleAllocationEntity { LineNumber = 1, AccountId = allocation });
            foreach (var (field, match, value) in conditions)
            {
                rule.BankFeedRuleConditions.Add(new BankFeedRuleConditionEntity { CriteriaField = field, CriteriaMatch = match, CriteriaValue = value });
            }
            db.Save(rule);
            return rule;
        }

        [Fact]
        public void GetsMatchingRulesAndTheTransactionsARuleProposes()
        {
            var text = BankFeedRuleCriteriaField.TextField;
            // R1 is linked only to Acc. Its BeginsWith value "CAFE, BAR" is a comma list of
            // alternatives, and so is R2's Amount value.
            var income = Rule("R1", BankFeedRuleType.IncomeType, true, false, Acc, 99,
                (text, BankFeedRuleCriteriaMatch.Contains, "BEAN"), (text, BankFeedRuleCriteriaMatch.BeginsWith, "CAFE, BAR"), (text, BankFeedRuleCriteriaMatch.EndsWith, "LTD"));
            var expense = Rule("R2", BankFeedRuleType.ExpenseType, true, true, null, null, (BankFeedRuleCriteriaField.Amount, BankFeedRuleCriteriaMatch.Contains, "42.50, 10"));
            var inactive = Rule("R3", BankFeedRuleType.IncomeType, false, true, null, null, (text, BankFeedRuleCriteriaMatch.Contains, "X"));
            var elsewhere = Rule("R4", BankFeedRuleType.IncomeType, true, false, Other, null, (text, BankFeedRuleCriteriaMatch.Contains, "X"));
            Rule("R5", BankFeedRuleType.IncomeType, true, true, null, Acc, (text, BankFeedRuleCriteriaMatch.Contains, "X"));
            Rule("R6", (BankFeedRuleType)2, true, true, null, Other, (text, BankFeedRuleCriteriaMatch.Contains, "X"));
            var context = db.Context();

            // For Acc only R1 and R2 come back. R3 is inactive, R4 is linked to Other, and R5
            // (allocating to Acc) and R6 (rule type 2) are left out as well. The
            // ForAllTransactions form adds R4. GetAllMatchRules returns inactive rules too, in the
            // order R3, R4 although they were requested as R4, R3.
            Assert.Equal(new[] { income.Id, expense.Id }, repo.GetMatchingRules(context, Acc).Select(r => r.Id));
            Assert.Equal(new[] { income.Id, expense.Id, elsewhere.Id }, repo.GetMatchingRulesForAllTransactions(context, Acc).Select(r => r.Id));
            Assert.Equal(new[] { inactive.Id, elsewhere.Id }, repo.GetAllMatchRules(context, new[] { elsewhere.Id, inactive.Id }).Select(r => r.Id));

            // R1 trace: t[0] passes all three conditions. t[1] passes with "bar", "beans" and
            // "ltd" in lower case, so the comparisons ignore case. t[2] fails EndsWith, t[3] fails
            // BeginsWith, t[4] lacks BEAN, and t[5] is negative. R2 takes only negative amounts:
            // -10 and -42.50 match its list, while +42.50 and the +10 rows do not. Rows on Other
            // are never proposed.
            var t = Feed(Acc, (0, 10m, "CAFE BEAN LTD"), (0, 10m, "bar beans ltd"), (0, 10m, "CAFE BEAN INC"), (0, 10m, "THE CAFE BEAN LTD"),
                (0, 10m, "CAFE LTD"), (0, -10m, "CAFE BEAN LTD"), (0, -42.50m, "SHOP"), (0, 42.50m, "SHOP"));
            Feed(Other, (0, 10m, "CAFE BEAN LTD"), (0, -42.50m, "SHOP"));
            // The income rule is passed as reread from the store and the expense rule as the saved
            // entity; both yield the expected rows.
            var storedIncome = repo.GetAllMatchRules(context, new[] { income.Id }).Single();

            Assert.Equal(new[] { t[0].Id, t[1].Id }, repo.GetProposedTransactionsBasedOnRules(context, Acc, storedIncome));
            Assert.Equal(new[] { t[5].Id, t[6].Id }, repo.GetProposedTransactionsBasedOnRules(context, Acc, expense));
        }

        [Fact]
        public void GetsCardsInOpenInvoicesAndBillsAndContacts()
        {
            // Card 0 has an open invoice on Acc, card 1 a fully paid invoice and an open bill, and
            // card 2 an open invoice on Other only.
            var cards = new[] { new CardEntity { Name = "Acme" }, new CardEntity { Name = "Bolt" }, new CardEntity { Name = "Cogs" } };
            db.Save(cards);
            int[] ids = cards.Select(c => c.Id).ToArray();
            Event("InvoiceBusinessEvent", 10m, card: ids[0]);
            Event("InvoiceBusinessEvent", 0m, card: ids[1]);
            Event("BillBusinessEvent", 5m, card: ids[1]);
            Event("InvoiceBusinessEvent", 10m, card: ids[2], account: Other);
            var context = db.Context();

            Assert.Equal(new[] { ids[0] }, repo.GetCardsInOpenInvoices(context, Acc, ids));
            Assert.Equal(new[] { ids[1] }, repo.GetCardsInOpenBills(context, Acc, ids));
            Assert.Equal(new[] { "Acme", "Bolt", "Cogs" }, repo.GetContacts(context).Select(c => c.Name));
            // GetContacts lists every card by name and throws on a null context.
            Assert.Throws<ArgumentNullException>(() => repo.GetContacts(null));
        }

        [Fact]
        public void GetsBusinessEventsForMatching()
        {
            // invoice and bill keep a balance, while paid has none left. payment links to invoice
            // and paid through its lines; notPayment links to bill but is itself an invoice event.
            var invoice = Event("InvoiceBusinessEvent", 100m, "INV-1");
            var paid = Event("InvoiceBusinessEvent", 0m, "INV-2");
            var bill = Event("BillBusinessEvent", 40m, "BILL-1");
            var payment = new BusinessEventEntity { Type = "PaymentBusinessEvent", BalanceDue = 100m, Description = "PAY-1" };
            payment.BusinessEventLinesUsingParent.Add(new BusinessEventLineEntity { BusinessEventId = invoice.Id });
            payment.BusinessEventLinesUsingParent.Add(new BusinessEventLineEntity { BusinessEventId = paid.Id });
            var notPayment = new BusinessEventEntity { Type = "InvoiceBusinessEvent" };
            notPayment.BusinessEventLinesUsingParent.Add(new BusinessEventLineEntity { BusinessEventId = bill.Id });
            db.Save(payment, notPayment);
            // t[0] at +100 meets the invoice's 100 balance and t[1] at -40 the bill's 40. t[2] at
            // +40 finds nothing, so incoming amounts pair with invoices and outgoing amounts with
            // bills.
            var t = Feed(Acc, (0, 100m, "IN"), (0, -40m, "OUT"), (0, 40m, "IN 40"));
            // Of the four -40 lines only transfer qualifies for t[1]: later is on day 3, taken is
            // already linked, and the last belongs to a payment event. t[2] at +40 has no transfer
            // line of equal sign.
            var transfer = Line(-40m, "to savings", type: "TransferBusinessEvent");
            Line(-40m, "later", day: 3, type: "TransferBusinessEvent");
            MarkMatched(99, Line(-40m, "taken", type: "TransferBusinessEvent").Id);
            Line(-40m, "not a transfer");
            var context = db.Context();

            // payment is left out although its BalanceDue is 100, and so are paid and notPayment.
            Assert.Equal(new[] { invoice.Id, bill.Id }, Ids(repo.GetOpenBusinessEvents(context), e => e.Id));
            Assert.Equal(new[] { (t[0].Id, invoice.Id), (t[1].Id, bill.Id) },
                repo.GetAllocatableBusinessEvents(context, t.Select(x => x.Id).ToArray()).Select(m => (m.BankFeedTransactionId, m.BusinessEventId)));
            var match = Assert.Single(repo.GetMatchBankTransactionsWithTransferEvents(context, new TestFilter { AccountId = Acc }));
            Assert.Equal((t[1].Id, transfer.JournalTransaction.BusinessEvent.Id, transfer.Id), (match.BankFeedTransactionId, match.BusinessEventId, match.JournalLineId));
            // Only the payment event yields numbers: the Descriptions of both events it links to,
            // the paid one included.
            var numbers = Assert.Single(repo.GetInvoiceNumbersFromPayment(context, new[] { payment.Id, notPayment.Id }));
            Assert.Equal(payment.Id, numbers.PaymentEventId);
            Assert.Equal(new[] { "INV-1", "INV-2" }, numbers.InvoiceNumbers);
        }
    }
}
