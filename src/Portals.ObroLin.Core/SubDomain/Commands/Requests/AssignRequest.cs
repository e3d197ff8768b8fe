/*
 * Declares AssignRequest as a class with no fields, methods or base type, so it carries no data or
 * behaviour of its own for the imported types to act on.
 */
using System;
using System.Collections.Generic;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Jobs;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
    public class AssignRequest
    {
    }

}
