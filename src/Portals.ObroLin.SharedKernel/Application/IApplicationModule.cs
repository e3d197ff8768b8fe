/*
 * Contract for a module that registers its services and configures the application builder with a
 * service provider.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace Portals.ObroLin.SharedKernel.Application
{
    public interface IApplicationModule
    {
        void ConfigureServices(IServiceCollection services);

        void Configure(IApplicationBuilder app, IServiceProvider serviceProvider);
    }
}
