/*
 * Base for domain events, published as MediatR notifications.
 */
using MediatR;

namespace Portals.ObroLin.SharedKernel.Domain.Events
{
    public abstract class DomainEvent : INotification
    {
    }
}
