/*
 * Runs a background loop. Each pass opens a fresh DI scope, resolves ICleanEventLogs from it and
 * runs DeletePreviousLogsAsync. It then logs the returned StatusMessage and waits one Interval;
 * cancellation ends the wait.
 */
using Application.LogsCleanUp;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Infrastructure.Persistence.LogsCleanUp
{
    /// <summary>
    /// Starts the event log clean-up: once when the program starts and then once a day.
    /// </summary>
    public class CleanEventLogsHostedService : BackgroundService
    {
        private static readonly TimeSpan Interval = TimeSpan.FromDays(1);
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ILogger<CleanEventLogsHostedService> _logger;

        public CleanEventLogsHostedService(IServiceScopeFactory scopeFactory, ILogger<CleanEventLogsHostedService> logger)
        {
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // A hosted service is a singleton, so a new scope on each pass lets the scoped
                // services behind ICleanEventLogs be created and disposed per run.
                using (var scope = _scopeFactory.CreateScope())
                {
                    var result = await scope.ServiceProvider.GetRequiredService<ICleanEventLogs>().DeletePreviousLogsAsync();
                    _logger.LogInformation("Event log clean-up: {StatusMessage}", result.StatusMessage);
                }
                // The wait starts after the clean-up finishes, so pass start times drift later by
                // each run's duration.
                await Task.Delay(Interval, stoppingToken);
            }
        }
    }
}
