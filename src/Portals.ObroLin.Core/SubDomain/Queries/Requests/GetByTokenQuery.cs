/*
 * Looks up an access request by its token and returns it as a DTO, but only if the request is in
 * the Accepted state.
 */
using Portals.ObroLin.SharedKernel.CQRS;
using System;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Queries.Requests
{
    public class GetByTokenQuery : IQuery<AccessRequestDto>
    {
        public string Token { get; }

        public GetByTokenQuery(string token)
        {
            Token = token;
        }
    }

    public class GetByTokenQueryHandler : IQueryHandler<GetByTokenQuery, AccessRequestDto>
    {

        private readonly IRepository<AccessRequest> _requestRepository;
        public GetByTokenQueryHandler(IRepository<AccessRequest> requestRepository)
        {
            _requestRepository = requestRepository;
        }

        public async Task<AccessRequestDto> Handle(GetByTokenQuery query, CancellationToken cancellationToken)
        {
            // An unknown token, or a request still in any state other than Accepted, gives no
            // match. FromDomain then turns the null into a null result.
            return AccessRequestDto.FromDomain(await
                _requestRepository.GetFirstOrDefaultAsync(r => r.Token == query.Token && r.RequestState == RequestState.Accepted));
        }
    }
}
