/*
 * Wraps one company Guid in an immutable request whose IQuery type argument names CompanyDto as
 * the result.
 */
using System;
using Portals.ObroLin.Core.SubDomain.Queries.Requests;
using Portals.ObroLin.SharedKernel.CQRS;

namespace Portals.ObroLin.Core.SubDomain.Queries.Companies
{
    public class GetCompanyQuery : IQuery<CompanyDto>
    {
        public GetCompanyQuery(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Get-only, so the id stays fixed after construction.
        /// </summary>
        public Guid Id { get; }
    }
}
