/*
 * Plugs the custom logger provider into logging, registers a single shared log queue and starts a
 * hosted background service that cleans that queue.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Portals.ObroLin.Core.Logging;
using System;

namespace Microsoft.Extensions.Logging
{
    public static class Extensions
    {
        public static ILoggingBuilder AddObroLinLogger(this ILoggingBuilder builder)
        {
            builder.Services.AddSingleton<ILoggerProvider, ObroLinLogProvider>();
            // Replace removes an existing ILogsQueue registration before adding this one, so the
            // provider and the cleaner resolve the same singleton LogsQueue.
            builder.Services.Replace(new ServiceDescriptor(typeof(ILogsQueue), typeof(LogsQueue), ServiceLifetime.Singleton ));
            builder.Services.AddHostedService<LogQueueCleaner>();
            return builder;
        }
    }
}
