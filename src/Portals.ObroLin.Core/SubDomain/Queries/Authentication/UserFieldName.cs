/*
 * Selects which user field applies: AllFields at 1, or one of Name, Email, CompanyName,
 * ProjectName and Location, numbered 2 to 6.
 */
using MediatR;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.Requests;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Authentication;

namespace Portals.ObroLin.Core.SubDomain.Queries.Authentication
{
    public enum UserFieldName { AllFields = 1, Name = 2, Email = 3, CompanyName = 4, ProjectName = 5, Location = 6 }
}
