// The caller's part, as Huxley's service layer plays it: repositories from the factory, a context per unit
// of work, on an in-memory connection (stubs/LLBLGen stands in for LLBLGen Pro and SQL Server).
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.DataAccess.HuxleyAdapters;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.BankFeeds;
using VALNEVIK.Huxley.DataAccessLayer.LLBLGen.Repositories.Factory;
using VALNEVIK.Huxley.Domain.LLBLGen.API;
using VALNEVIK.Huxley.Domain.LLBLGen.EntityClasses;

// One factory instance supplies every repository and every adapter context this program uses.
var factory = RepositoryFactoryManager.Instance;
var connection = new Connection { ConnectionString = "Server=memory;Database=BankFeedsExample" };
var banks = factory.CreateRepository<IBankRepository>();
var bankFeedAccounts = factory.CreateRepository<IBankFeedAccountRepository>();
var bankFeeds = factory.CreateRepository<IBankFeedsRepository>();
var matching = factory.CreateRepository<IMatchTransactionRepository>();

// Runs one unit of work with a fresh context per call: the work only queues entities on the
// context's UnitOfWork, and they are committed after it returns, through a HuxleyAdapter opened on
// the context's DbConnection.
void Run(Action<IAdapterContext> work)
{
    var context = factory.CreateAdapterContext(connection);
    work(context);
    context.UnitOfWork.Commit(new HuxleyAdapter(context.DbConnection), true);
}

// The ledger's bank account and a customer payment posted to it (rows the service layer writes itself).
var account = new AccountEntity { Name = "Business Cheque" };
// The ledger row that the feed will be matched against: a journal line of 150, built in memory
// with its active transaction and payment business event.
var journalLine = new JournalLineEntity
{
    Amount = 150m,
    Description = "Acme Ltd payment",
    JournalTransaction = new JournalTransactionEntity
    {
        Status = TransactionStatuses.Active,
        Description = "Payment from Acme Ltd",
        DateOccurred = new DateTime(2026, 12, 1),
        BusinessEvent = new BusinessEventEntity { Type = "PaymentBusinessEvent", Description = "PAY-001", DateOccurred = new DateTime(2026, 12, 1), Amount = 150m }
    }
};
// The account is committed in its own unit of work first, so that account.Id can be read for the
// journal line below.
Run(context => context.UnitOfWork.AddForSave(account));
journalLine.AccountRecordId = account.Id;
Run(context => context.UnitOfWork.AddForSave(journalLine));
Console.WriteLine($"Journal line {journalLine.Id}: {journalLine.Amount} on account {account.Id}, {journalLine.JournalTransaction.DateOccurred:yyyy-MM-dd}");

var bank = banks.GetNewBank();
bank.Code = "WBC";
bank.Name = "Westpac";
// The bank is added inside Run, so it is committed before the lookup by code reads it back.
Run(context => banks.AddBank(context, bank));
// Reads use a fresh context that is never committed, and the lookup takes an array of codes.
foreach (var found in banks.GetBankByCode(factory.CreateAdapterContext(connection), new[] { "WBC" }))
{
    Console.WriteLine($"Bank {found.Id}: {found.Code} {found.Name}");
}

var bankFeedAccount = bankFeedAccounts.GetNewBankFeedAccount();
bankFeedAccount.BankId = bank.Id;
bankFeedAccount.AccountId = account.Id;
// The translator account id set here is the value that the lookup at the next step searches for.
bankFeedAccount.TranslatorAccountId = "ACC-0001";
Run(context => bankFeedAccounts.AddBankFeedAccount(context, bankFeedAccount));
foreach (var found in bankFeedAccounts.GetBankFeedAccountsByTranslatorAccountId(factory.CreateAdapterContext(connection), new[] { "ACC-0001" }))
{
    Console.WriteLine($"Bank feed account {found.Id}: {found.TranslatorAccountId} for account {found.AccountId}, bank {found.BankId}");
}

// The import event collects its transactions in memory, and the event and its rows are saved
// together in one unit of work.
var import = bankFeeds.GetNewBankFeedEvent();
import.BankFeedAccountId = bankFeedAccount.Id;
import.Type = BankFeedEventType.Import;
// Of the two feed rows, the first has the journal line's date and amount, and the second, a
// negative 42.5, has no ledger counterpart.
foreach (var (date, amount, description) in new[] { (new DateTime(2026, 12, 1), 150m, "ACME LTD"), (new DateTime(2026, 12, 2), -42.5m, "OFFICE SUPPLIES") })
{
    // The repository's result is cast to BankFeedTransactionEntity because that is the element
    // type of the event's BankFeedTransactions collection.
    var transaction = (BankFeedTransactionEntity)bankFeeds.GetNewBankFeedTransaction();
    transaction.Date = date;
    transaction.Amount = amount;
    transaction.Description = description;
    // Status is an int, so the enum is cast, and Unmatched stores 0.
    transaction.Status = (int)FeedTransactionStatus.Unmatched;
    import.BankFeedTransactions.Add(transaction);
}
Run(context => bankFeeds.AddBankFeedEventWithTransactions(context, new List<ISAPIBankFeedEvent> { import }));
// import.Id is read only after the event's unit of work has committed.
foreach (var line in bankFeeds.GetBankFeedImportTransactionsByBankFeedEventId(factory.CreateAdapterContext(connection), import.Id))
{
    Console.WriteLine($"Transaction {line.Id}: {line.Date:yyyy-MM-dd} {line.Amount} {line.Description}");
}

// Matching is narrowed to the ledger account and to the month that holds both the journal line and
// the feed rows.
var filter = new Filter { AccountId = account.Id, StartDate = new DateTime(2026, 12, 1), EndDate = new DateTime(2026, 12, 31) };
var matches = matching.GetMatchTransactionByDateAndAmountRule(factory.CreateAdapterContext(connection), filter, new List<IMatchBankTransactionsWithJournalLines>());
foreach (var match in matches)
{
    Console.WriteLine($"Match: transaction {match.BankFeedTransactionId} with journal line(s) {string.Join(", ", match.JournalLineIds)}");
}
Console.WriteLine($"{matches.Count} match(es) by date and amount");

/// <summary>
/// A minimal IConnection, with a setter so that the object initializer above can fill it.
/// </summary>
class Connection : IConnection
{
    public string ConnectionString { get; set; }
}

/// <summary>
/// Gives the filter setters, which the read-only interface lacks.
/// </summary>
class Filter : IBankFeedsMatchTransactionFilter
{
    public int? AccountId { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
