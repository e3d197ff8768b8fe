/*
 * Background service that drains the shared log queue into storage. Every 250 ms it counts the
 * waiting log and auto-history entries, and once the queue's IdleTime reaches one second or 200
 * entries are waiting, it adds them all to their repositories and saves them in one unit of work.
 * If the save fails, the entries go back on the queue and the error is written to standard error,
 * so the loop retries on a later tick.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.Logging
{
    public class LogQueueCleaner : BackgroundService
    {
        private static readonly TimeSpan MaxIdleTime = TimeSpan.FromSeconds(1);
        private const int MaxQueuedEntries = 200;

        private readonly ILogsQueue _logsQueue;
        private readonly IServiceScopeFactory _scopeFactory;

        public LogQueueCleaner(ILogsQueue logsQueue, IServiceScopeFactory scopeFactory)
        {
            _logsQueue = logsQueue;
            _scopeFactory = scopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // Stopping cancels this delay, which throws OperationCanceledException; that
                    // is swallowed and the while condition then ends the loop.
                    await Task.Delay(TimeSpan.FromMilliseconds(250), stoppingToken);
                    var queued = _logsQueue.LogsCount + _logsQueue.AutoHistoryCount;
                    // Example: 30 entries that have been idle for 0.4 s keep waiting, and the same
                    // 30 are flushed once idle time reaches 1 s, while 200 entries flush at once
                    // even if logging is still active.
                    if (queued > 0 && (_logsQueue.IdleTime >= MaxIdleTime || queued >= MaxQueuedEntries))
                    {
                        await SaveQueuedEntries();
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine(exception);
                }
            }
        }

        private async Task SaveQueuedEntries()
        {
            // A fresh scope for each flush gives the repositories and unit of work their own
            // lifetime, separate from this long-lived service.
            using (var scope = _scopeFactory.CreateScope())
            {
                var logsRepository = scope.ServiceProvider.GetRequiredService<IRepository<LogEntry>>();
                var historyRepository = scope.ServiceProvider.GetRequiredService<IRepository<AutoHistoryEntry>>();

                var logEntries = _logsQueue.DequeueAllLogEntries();
                var autoHistoryEntries = _logsQueue.DequeueAllAutoHistoryEntries();

                foreach (var entry in logEntries)
                {
                    logsRepository.Add(entry);
                }

                foreach (var entry in autoHistoryEntries)
                {
                    historyRepository.Add(entry);
                }

                try
                {
                    await scope.ServiceProvider.GetRequiredService<IUnitOfWork>().SaveChangesAsync();
                }
                catch
                {
                    // Re-enqueued entries go behind anything logged in the meantime, so the stored
                    // order can differ from the logging order.
                    foreach (var entry in logEntries)
                    {
                        _logsQueue.EnqueueLogEntry(entry);
                    }

                    foreach (var entry in autoHistoryEntries)
                    {
                        _logsQueue.EnqueueAutoHistoryEntry(entry);
                    }

                    throw;
                }
            }
        }
    }
}
