/*
 * Builds and runs the web host. It finds every concrete IApplicationModule in the core assembly
 * and lets each register services first, then adds its own registrations: EF Core over SQLite,
 * repositories, MediatR with a validation step, Identity with cookie auth, and JSON options.
 * Because the modules register first, a later registration here for the same service type wins
 * when a single instance is resolved. After building, the database is seeded. The pipeline then
 * turns two exception types into 400 responses, runs authentication and authorization, lets the
 * modules add their own configuration, and finally maps the routes.
 */
using System;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication.Repositories;
using Portals.ObroLin.SharedKernel.Application;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;
using Portals.ObroLin.Web;
using Portals.ObroLin.Web.Data;

var builder = WebApplication.CreateBuilder(args);
var coreAssembly = typeof(User).Assembly;
// Interfaces also count as abstract, so only concrete classes are created; the true argument
// allows a non-public parameterless constructor, and a module without one makes startup throw.
var modules = coreAssembly.GetTypes()
    .Where(t => typeof(IApplicationModule).IsAssignableFrom(t) && !t.IsAbstract)
    .Select(t => (IApplicationModule)Activator.CreateInstance(t, true))
    .ToList();
modules.ForEach(m => m.ConfigureServices(builder.Services));

builder.Services.AddHttpContextAccessor();
// Lazy-loading proxies need virtual navigation properties on the entities; the connection string
// is read from the "Portal" entry when each context is built.
builder.Services.AddDbContext<ObroLinDbContext>((services, options) => options
    .UseLazyLoadingProxies()
    .UseSqlite(services.GetRequiredService<IConfiguration>().GetConnectionString("Portal")));
// IUnitOfWork resolves to the same scoped context instance the request already uses, not a second
// one.
builder.Services.AddScoped<IUnitOfWork>(sp => sp.GetRequiredService<ObroLinDbContext>());
// Open generic registrations cover every entity type, so no per-entity repository registration is
// needed beyond IUserRepository.
builder.Services.AddScoped(typeof(IRepository<,>), typeof(Repository<,>));
builder.Services.AddScoped(typeof(IRepository<>), typeof(Repository<>));
builder.Services.AddScoped<IUserRepository, UserRepository>();
builder.Services.AddScoped<ICurrentUserIdentity, CurrentUserIdentity>();
builder.Services.AddSingleton<IJobManager, EmailJobManager>();

builder.Services.AddMediatR(cfg =>
{
    cfg.RegisterServicesFromAssembly(coreAssembly);
    cfg.AddOpenBehavior(typeof(ValidationBehavior<,>));
});
// Each validator is registered under its IValidator<T> interface, so ValidationBehavior receives
// all validators for a request type through its IEnumerable.
AssemblyScanner.FindValidatorsInAssembly(coreAssembly).ForEach(v => builder.Services.AddTransient(v.InterfaceType, v.ValidatorType));

builder.Services.AddIdentity<User, Role>()
    .AddEntityFrameworkStores<ObroLinDbContext>()
    .AddDefaultTokenProviders();
builder.Services.AddAuthorization();
builder.Services.ConfigureApplicationCookie(options =>
{
    // API callers get a bare 401 or 403 instead of the cookie handler's default redirect to a
    // login page; WriteStatus writes no body.
    options.Events.OnRedirectToLogin = context => WriteStatus(context.Response, StatusCodes.Status401Unauthorized);
    options.Events.OnRedirectToAccessDenied = context => WriteStatus(context.Response, StatusCodes.Status403Forbidden);
});
builder.Services.ConfigureHttpJsonOptions(options =>
{
    // IgnoreCycles stops serialization of lazily loaded navigations that point back to their
    // parent.
    options.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
    options.SerializerOptions.Converters.Add(new JsonStringEnumConverter());
    options.SerializerOptions.TypeInfoResolver = new DefaultJsonTypeInfoResolver
    {
        Modifiers = { typeInfo => typeInfo.Properties.Where(p => Routes.HiddenProperties.Contains(p.Name)).ToList().ForEach(p => typeInfo.Properties.Remove(p)) }
    };
});

var app = builder.Build();

// The context is scoped, so seeding needs its own scope; it is awaited before app.Run, so no
// request is served before seeding ends.
using (var scope = app.Services.CreateScope())
{
    await Seed.RunAsync(scope.ServiceProvider, app.Configuration);
}

// Registered first, so it also catches these exceptions from authentication, module middleware and
// endpoints; any other exception type propagates unchanged.
app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (Exception exception) when (exception is InvalidOperationException || exception is ValidationException)
    {
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        await context.Response.WriteAsJsonAsync(CommandResult.Failure(new[] { exception.Message }));
    }
});
app.UseAuthentication();
app.UseAuthorization();
// Module configuration runs after authentication and authorization, so anything a module adds here
// sees the signed-in user.
modules.ForEach(m => m.Configure(app, app.Services));
Routes.Map(app);

app.Run();

static Task WriteStatus(HttpResponse response, int statusCode)
{
    response.StatusCode = statusCode;
    return Task.CompletedTask;
}

public partial class Program
{
}
