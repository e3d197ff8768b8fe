/*
 * Domain event carrying a new user's id as a string plus role names. The role sequence is stored
 * as the same reference it was given.
 */
using Portals.ObroLin.SharedKernel.Domain.Events;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.Authentication.Events
{
    public class UserCreatedEvent : DomainEvent
    {
        public UserCreatedEvent(string userId, IEnumerable<string> roles)
        {
            this.UserId = userId;
            this.Roles = roles;
        }

        public string UserId { get; }
        public IEnumerable<string> Roles { get; }
    }

}
