using System;
using System.Collections.Generic;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Communication.Entities;
using Portals.ObroLin.Core.Communication.Repositories;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Communication.Email;
using Portals.ObroLin.SharedKernel.Configuration;
using Portals.ObroLin.SharedKernel.Communication.Text;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using Portals.ObroLin.SharedKernel.Domain.Utility;
using Portals.ObroLin.SharedKernel.Jobs;
using Portals.ObroLin.SharedKernel.Notifier;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
    public class AssignRequest
    {
    }

    public class AssignRequestCommand : ICommand
    {
        public Guid RequestId { get; }
        public IEnumerable<Guid> AssigneeIds { get; }
        public AssignRequestCommand(Guid requestId, IEnumerable<Guid> assigneeIds)
        {
            RequestId = requestId;
            AssigneeIds = assigneeIds;
        }
    }

}
