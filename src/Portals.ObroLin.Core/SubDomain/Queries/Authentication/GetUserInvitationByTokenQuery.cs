/*
 * Resolves an invitation token to whichever record carries it, trying the stores in a fixed order:
 * product quotes, engineering proposals, projects, access requests, and finally project
 * calculation users. The first hit wins, so a token present in more than one store resolves to the
 * earliest. Matches are returned as an untyped object, and only the last store's result is wrapped
 * in a MiniUserDto.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    /// <summary>
    /// Carries the token to look up; the result is typed as object because the match can come from
    /// several entity types.
    /// </summary>
    public class GetUserInvitationByTokenQuery : IQuery<object>

    {
        public GetUserInvitationByTokenQuery(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }


    internal class GetUserInvitationByTokenQueryHandler : IQueryHandler<GetUserInvitationByTokenQuery, object>
    {
        private readonly IRepository<Project> _projectsRepository;
        private readonly IRepository<ProductQuote> _productQuotesRepository;
        private readonly IRepository<EngineeringProposal> _epRepository;
        private readonly IRepository<ProjectCalcuations.ProjectCalculationUser, Guid> _projectCalculationUsersRepository;
        private readonly IRepository<AccessRequest> _accessRequestsRepository;


        public GetUserInvitationByTokenQueryHandler(IRepository<Project> projectsRepository,
                                                    IRepository<ProductQuote> productQuotesRepository,
                                                    IRepository<EngineeringProposal> epRepository,
                                                    IRepository<ProjectCalcuations.ProjectCalculationUser, Guid> projectCalculationUsersRepository,
                                                    IRepository<AccessRequest> accessRequestsRepository)
        {
            _projectsRepository = projectsRepository;
            _productQuotesRepository = productQuotesRepository;
            _epRepository = epRepository;
            _projectCalculationUsersRepository = projectCalculationUsersRepository;
            _accessRequestsRepository = accessRequestsRepository;
        }

        public async Task<object> Handle(GetUserInvitationByTokenQuery query, CancellationToken cancellationToken)
        {
            IUserInvitation invitaion;

            invitaion = await _productQuotesRepository.GetFirstOrDefaultAsync(i => i.Token == query.Token);

            if (invitaion == null)
            {
                invitaion = await _epRepository.GetFirstOrDefaultAsync(i => i.Token == query.Token);
            }

            if (invitaion == null)
            {
                // A project matches when its own token, or the token of any of its other
                // assignees, equals the query token.
                Project invitationProject = await _projectsRepository.GetFirstOrDefaultAsync(i => i.Token == query.Token || i.OtherAssignees.Any(ass => ass.Token == query.Token));

                // The project's own token takes priority; otherwise the first assignee holding the
                // token is returned instead of the project.
                if (invitationProject != null)
                    invitaion = invitationProject.Token == query.Token ? invitationProject : invitationProject.OtherAssignees.First(ass => ass.Token == query.Token);


            }

            if (invitaion == null)
            {
                invitaion = await _accessRequestsRepository.GetFirstOrDefaultAsync(i => i.Token == query.Token);
            }

            if (invitaion == null)
            {
                // Reached only when every earlier lookup returned null; this result is passed
                // through MiniUserDto.FromUserInvitation, unlike the earlier matches, which are
                // returned as they are.
                invitaion = await _projectCalculationUsersRepository.GetFirstOrDefaultAsync(i => i.Token == query.Token);
                return MiniUserDto.FromUserInvitation(invitaion);
            }

            return invitaion;
        }
    }
}
