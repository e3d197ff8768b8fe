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
        }

        public void Configure(IApplicationBuilder app, IServiceProvider serviceProvider)
        {
        }
    }
}
