/*
 * Declares the web API's HTTP endpoints as minimal-API routes under /api. Most handlers build a
 * command or query from route, query-string or body values and pass it to MediatR through Send,
 * which turns the response into an HTTP result. Login and the Google Drive file endpoints call
 * their services directly instead. Endpoints require an authorized caller unless they are marked
 * AllowAnonymous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.GoogleDrive.Services;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.SubDomain.Commands.Analytics;
using Portals.ObroLin.Core.SubDomain.Commands.Authentication;
using Portals.ObroLin.Core.SubDomain.Commands.Companies;
using Portals.ObroLin.Core.SubDomain.Commands.Library;
using Portals.ObroLin.Core.SubDomain.Commands.ProductQuotes;
using Portals.ObroLin.Core.SubDomain.Commands.Projects;
using Portals.ObroLin.Core.SubDomain.Commands.Requests;
using Portals.ObroLin.Core.SubDomain.Queries.Analytics;
using Portals.ObroLin.Core.SubDomain.Queries.Authentication;
using Portals.ObroLin.Core.SubDomain.Queries.Companies;
using Portals.ObroLin.Core.SubDomain.Queries.EngineeringProposals;
using Portals.ObroLin.Core.SubDomain.Queries.Logging;
using Portals.ObroLin.Core.SubDomain.Queries.ProductQuotes;
using Portals.ObroLin.Core.SubDomain.Queries.ProjectCalculations;
using Portals.ObroLin.Core.SubDomain.Queries.Products;
using Portals.ObroLin.Core.SubDomain.Queries.Projects;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;

namespace Portals.ObroLin.Web
{
    public static class Routes
    {
        /// <summary>
        /// Property names here are compared case-insensitively, so "passwordHash" and
        /// "PasswordHash" count as the same entry.
        /// </summary>
        public static readonly ISet<string> HiddenProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "LazyLoader", "PasswordHash", "SecurityStamp" };

        /// <summary>
        /// JSON body of the login endpoint, carrying the email and password.
        /// </summary>
        public class LoginRequest
        {
            public string Email { get; set; }
            public string Password { get; set; }
        }

        public static void Map(IEndpointRouteBuilder app)
        {
            // The group applies authorization to each route added to it. AllowAnonymous on a
            // single route lifts that for that route only, so a new route without it needs an
            // authenticated caller.
            var api = app.MapGroup("/api").RequireAuthorization();

            api.MapPost("/auth/login", Login).AllowAnonymous();
            api.MapPost("/auth/complete-registration", (CompleteRegistrationCommand c, IMediator m) => Send(m, c)).AllowAnonymous();
            api.MapPost("/auth/confirm-email", (ConfirmEmailCommand c, IMediator m) => Send(m, c)).AllowAnonymous();
            api.MapPost("/auth/forgot-password/{email}", (string email, IMediator m) => Send(m, new SendForgotPasswordEmailCommand(email))).AllowAnonymous();
            api.MapGet("/auth/invitations/{token}", (string token, IMediator m) => Send(m, new GetUserInvitationByTokenQuery(token))).AllowAnonymous();

            api.MapPost("/requests", (CreateRequestCommand c, IMediator m) => Send(m, c)).AllowAnonymous();
            // Listing requests needs a signed-in caller, while creating a request and reading one
            // by its token are open to anonymous callers.
            api.MapGet("/requests", (IMediator m) => Send(m, new GetRequestsForUserQuery()));
            api.MapGet("/requests/by-token/{token}", (string token, IMediator m) => Send(m, new GetByTokenQuery(token))).AllowAnonymous();
            api.MapPost("/requests/{id:guid}/accept", (Guid id, IMediator m) => Send(m, new AcceptRequestCommand(id)));
            api.MapPost("/requests/{id:guid}/reject", (Guid id, IMediator m) => Send(m, new RejectRequestCommand(id)));
            api.MapPost("/requests/assign", (AssignRequestCommand c, IMediator m) => Send(m, c));

            // Missing optional filters arrive as null. The two enum filters are replaced with
            // their default value before reaching the query, while companyId, value and role stay
            // null.
            api.MapGet("/users", (Guid? companyId, UserFieldName? fieldName, string value, CompanyType? companyType, string role, IMediator m) =>
                Send(m, new GetAllUsersQuery { CompanyId = companyId, FieldName = fieldName ?? default, Value = value, CompanyType = companyType ?? default, Role = role }));
            api.MapGet("/users/mini", (string value, string role, IMediator m) => Send(m, new GetAllMiniUsersQuery { Value = value, Role = role }));
            api.MapPost("/users", (AddUserCommand c, IMediator m) => Send(m, c));
            api.MapPut("/users", (UpdateUserCommand c, IMediator m) => Send(m, c));
            api.MapPost("/users/{id:guid}/activate", (Guid id, IMediator m) => Send(m, new ActivateUserCommand(id)));
            api.MapPost("/users/{id:guid}/deactivate", (Guid id, IMediator m) => Send(m, new DeactivateUserCommand(id)));

            // companyType is a non-nullable enum here, so unlike /users, parameter binding rejects
            // a request that leaves it out.
            api.MapGet("/companies", (CompanyType companyType, string searchTerm, IMediator m) => Send(m, new GetAllCompaniesQuery(companyType, searchTerm)));
            api.MapGet("/companies/{id:guid}", (Guid id, IMediator m) => Send(m, new GetCompanyQuery(id)));
            api.MapPost("/companies", (AddCompanyCommand c, IMediator m) => Send(m, c));
            api.MapPut("/companies", (EditCompanyCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/companies/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteCompanyCommand(id)));

            api.MapGet("/projects", (IMediator m) => Send(m, new GetAllProjectsQuery()));
            api.MapGet("/projects/{id:guid}", (Guid id, IMediator m) => Send(m, new GetProjectByIdQuery(id)));
            api.MapPost("/projects", (CreateProjectCommand c, IMediator m) => Send(m, c));
            api.MapPut("/projects", (UpdateProjectCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/projects/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteProjectCommand(id)));

            // AsParameters binds each public property of the query type from the request, from the
            // query string by default, instead of reading the whole object from a body.
            api.MapGet("/products", ([AsParameters] GetProductsQuery q, IMediator m) => Send(m, q)).AllowAnonymous();
            api.MapGet("/product-categories", ([AsParameters] GetProductCategoriesQuery q, IMediator m) => Send(m, q)).AllowAnonymous();
            api.MapGet("/product-quotes", (IMediator m) => Send(m, new GetProductQuotesQuery()));
            api.MapPost("/product-quotes", (CreateProductQuoteCommand c, IMediator m) => Send(m, c)).AllowAnonymous();
            api.MapPut("/product-quotes", (UpdateProductQuoteCommand c, IMediator m) => Send(m, c));
            api.MapPut("/product-quotes/status", (UpdateProductQuoteStatusCommand c, IMediator m) => Send(m, c));

            api.MapPost("/library/categories", (AddCategoryCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/library/categories/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteCategoryCommand(id)));
            api.MapPost("/library/items", (AddDetailItemCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/library/items/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteDetailItemCommand(id)));

            api.MapGet("/engineering-proposals", (IMediator m) => Send(m, new GetAllEngineeringProposalsQuery()));
            api.MapGet("/engineering-proposals/{id:guid}", (Guid id, IMediator m) => Send(m, new GetEngineeringProposalByIdQuery(id)));
            api.MapGet("/engineering-proposals/{id:guid}/snapshots", (Guid id, IMediator m) => Send(m, new GetEngineeringProposalSnapshotsByIdQuery(id)));

            api.MapGet("/analytics/reports", (IMediator m) => Send(m, new GetAnalyticsReports()));
            api.MapPost("/analytics/reports", (CreateReportCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/analytics/reports/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteReportCommand(id)));
            api.MapGet("/analytics/wip-reports", (IMediator m) => Send(m, new GetWorkInProgressReportsQuery()));
            api.MapPost("/analytics/wip-reports", (CreateWorkInProgressReportCommand c, IMediator m) => Send(m, c));
            api.MapDelete("/analytics/wip-reports/{id:guid}", (Guid id, IMediator m) => Send(m, new DeleteWorkInProgressReportCommand(id)));
            // Each data endpoint runs the same generic query, closed over a different DTO type.
            api.MapGet("/analytics/data/engineering-proposals", (IMediator m) => Send(m, new GetDataByCreationDateQuery<EngineeringProposalDto>()));
            api.MapGet("/analytics/data/product-quotes", (IMediator m) => Send(m, new GetDataByCreationDateQuery<ProductQuoteDto>()));
            api.MapGet("/analytics/data/projects", (IMediator m) => Send(m, new GetDataByCreationDateQuery<ProjectDto>()));
            api.MapGet("/analytics/data/project-calculations", (IMediator m) => Send(m, new GetDataByCreationDateQuery<MiniProjectCalculationDto>()));

            // Each call adds a chart endpoint and a stats endpoint for one entity type. The kind
            // string becomes the last route segment, e.g. /api/analytics/stats/projects.
            MapCharts<EngineeringProposal>(api, "engineering-proposals");
            MapCharts<ProductQuote>(api, "product-quotes");
            MapCharts<Project>(api, "projects");
            MapCharts<ProjectCalculation>(api, "project-calculations");
            api.MapGet("/analytics/charts/engineering-proposals-value", (IMediator m) => Send(m, new GetEngineeringProposalsValueAnalyticsChartQuery()));

            api.MapGet("/logs", (IMediator m) => Send(m, new GetTodayLogsQuery()));
            api.MapGet("/history", ([AsParameters] GetAutoHistoryQuery q, IMediator m) => Send(m, q));

            // The file comes from the multipart form and the target folder from its parent field.
            // Antiforgery checks are switched off for this form-bound route.
            api.MapPost("/drive/files", async (IFormFile file, [FromForm] string parent, IGoogleDriveService drive) => Results.Ok(await drive.UploadFile(file, file.FileName, parent))).DisableAntiforgery();
            api.MapGet("/drive/files", async (IGoogleDriveService drive) => Results.Ok(await drive.GetFilesAsync()));
            // Returns a stored file with the MIME type and file name that the service reports for
            // it.
            api.MapGet("/drive/files/{id}", async (string id, IGoogleDriveService drive) =>
            {
                var (file, name, mime) = await drive.DownloadFile(id);
                return Results.File(file, mime, name);
            });
        }

        /// <summary>
        /// Both routes run a generic query closed over TEntity, so a new entity type gets its chart
        /// and stats endpoints from one more call in Map.
        /// </summary>
        private static void MapCharts<TEntity>(RouteGroupBuilder api, string kind) where TEntity : IEntity
        {
            api.MapGet($"/analytics/charts/{kind}", (IMediator m) => Send(m, new GetAnalyticsChartQuery<TEntity>()));
            api.MapGet($"/analytics/stats/{kind}", (IMediator m) => Send(m, new GetOverallStatsQuery<TEntity>()));
        }

        /// <summary>
        /// Unknown and disabled accounts get the same 401 as a wrong password, and for them no
        /// sign-in attempt is made. For enabled accounts the sign-in is non-persistent and counts
        /// failures toward lockout, so once the account is locked out even the correct password
        /// returns 401.
        /// </summary>
        private static async Task<IResult> Login(LoginRequest request, SignInManager<User> signInManager)
        {
            var user = await signInManager.UserManager.FindByEmailAsync(request.Email);
            if (user == null || user.IsEnabled == false)
            {
                return Results.Unauthorized();
            }

            var result = await signInManager.PasswordSignInAsync(user, request.Password, false, true);
            return result.Succeeded ? Results.Ok() : Results.Unauthorized();
        }

        /// <summary>
        /// Maps a mediator response to HTTP. A CommandResult becomes 200 or 400, depending on
        /// Succeeded, with the result as the body. A null response becomes 404, and any other value
        /// becomes 200 with that value. For example, a query that finds nothing and returns null
        /// yields 404, while a failed command yields 400 carrying its result.
        /// </summary>
        private static async Task<IResult> Send<TResponse>(IMediator mediator, IRequest<TResponse> request)
        {
            var response = await mediator.Send(request);
            if (response is CommandResult result)
            {
                return result.Succeeded ? Results.Ok(result) : Results.BadRequest(result);
            }
            return response == null ? Results.NotFound() : Results.Ok(response);
        }
    }
}
