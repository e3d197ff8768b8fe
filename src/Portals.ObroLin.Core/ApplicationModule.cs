/*
 * Registers this module's services with the dependency injection container and does nothing at
 * application configure time. Logging gets the custom provider, and helpers, file paths, cloud
 * drive access, email and SMS templates and zip code lookup are bound as transient services, so
 * each resolution gets a new instance. The analytics chart and overall stats query handlers are
 * generic over an entity type, so they are registered once per concrete entity through
 * AddAnalyticsHandlers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System;
using Portals.ObroLin.SharedKernel.Application;
using Microsoft.Extensions.Logging;
using Portals.ObroLin.Core.SubDomain.Commands.Authentication;
using Portals.ObroLin.Core.SubDomain.Commands.EngineeringProposals;
using Portals.ObroLin.Core.GoogleDrive.Services;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Region.Services;
using MediatR;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.SubDomain.Queries.Analytics;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Core
{
    internal class ApplicationModule : IApplicationModule
    {
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddLogging(configure =>
            {
                configure.AddObroLinLogger();
            });
            services.AddTransient<IConfirmEmailHelper, ConfirmEmailHelper>();
            services.AddTransient<IFilePathProvider, WebFilePathProvider>();
            services.AddTransient<IGoogleDriveService, GoogleDriveService>();
            services.AddTransient<IEmailTemplateRepository, EmailTemplateRepository>();
            services.AddTransient<ISmsTemplateRepository, SmsTemplateRepository>();
            services.AddTransient<IZipCodeLookupService, DummyZipCodeLookupService>();
            // Each entity type needs its own call here. An entity without one gets no analytics
            // handlers from this module.
            AddAnalyticsHandlers<Project>(services);
            AddAnalyticsHandlers<ProductQuote>(services);
            AddAnalyticsHandlers<EngineeringProposal>(services);
            AddAnalyticsHandlers<ProjectCalculation>(services);
        }

        /// <summary>
        /// Binds the closed generic request types for one entity to their handlers. For example,
        /// with Project, a GetAnalyticsChartQuery&lt;Project&gt; resolves to
        /// GetAnalyticsChartQueryHandler&lt;Project&gt;, which returns an AnalyticsChartDto.
        /// </summary>
        private static void AddAnalyticsHandlers<TEntity>(IServiceCollection services) where TEntity : Entity
        {
            services.AddTransient<IRequestHandler<GetAnalyticsChartQuery<TEntity>, AnalyticsChartDto>, GetAnalyticsChartQueryHandler<TEntity>>();
            services.AddTransient<IRequestHandler<GetOverallStatsQuery<TEntity>, OverallStatsDto>, GetOverallStatsQueryHandler<TEntity>>();
        }

        public void Configure(IApplicationBuilder app, IServiceProvider serviceProvider)
        {
        }
    }
}
