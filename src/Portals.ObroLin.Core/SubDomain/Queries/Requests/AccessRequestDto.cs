/*
 * Flattens an access request into a DTO for query results. The request's company assignments
 * become CompanyDto entries, and its first created user becomes a UserForAccessRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Portals.ObroLin.Core.Requests.Entities;

namespace Portals.ObroLin.Core.SubDomain.Queries.Requests
{
    public class AccessRequestDto
    {

        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string CompanyName { get; set; }

        public string CompanyType { get; set; }

        public string ProjectName { get; set; }

        public string ZipCode { get; set; }

        public string StateCode { get; set; }

        public string CityName { get; set; }

        public IEnumerable<CompanyDto> Assignees { get; set; }
        public UserForAccessRequest CreatedUser { get; set; }
        public RequestState RequestState { get; set; }
        public string Token { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Returns null for a null request, so callers such as a token lookup with no match can
        /// pass the repository result straight through.
        /// </summary>
        public static AccessRequestDto FromDomain(AccessRequest r)
        {
            if (r == null) return null;
            return new AccessRequestDto
            {
                CityName = r.CityName,
                CompanyName = r.CompanyName,
                CompanyType = r.CompanyType,
                Email = r.Email,
                FirstName = r.FirstName,
                Id = r.Id,
                LastName = r.LastName,
                ProjectName = r.ProjectName,
                RequestState = r.RequestState,
                Assignees = r.CompanyAssignments.Select(a=>CompanyDto.FromDomain(a.Company)),
                StateCode = r.StateCode,
                Token = r.Token,
                ZipCode = r.ZipCode,
                CreationDate = r.CreationDate,
                CreatedUser = UserForAccessRequest.FromDomain(r.CreatedUsers.FirstOrDefault())
            };

        }
    }

    public class CompanyDto
    {

        public Guid Id { get; set; }

        public string Name { get; set; }

        public int TelroriaNo { get; set; }

        public Core.Companies.Entities.CompanyType CompanyType { get; set; }

        /// <summary>
        /// Requires a non-null company, because there is no null check and a null value throws
        /// NullReferenceException. TelroriaNo is filled from the company's SerialNumber.
        /// </summary>
        public static CompanyDto FromDomain(Core.Companies.Entities.Company company)
        {
            return new CompanyDto { CompanyType = company.CompanyType, Id = company.Id, Name = company.Name, TelroriaNo = company.SerialNumber };
        }
    }
}
