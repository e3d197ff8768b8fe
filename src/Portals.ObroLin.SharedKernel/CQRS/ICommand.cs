/*
 * Marker interfaces over MediatR requests. Commands return a CommandResult, queries declare their
 * own result type, and each handler interface binds a request to that result.
 */
using MediatR;
using Portals.ObroLin.SharedKernel.Domain.CQRS;

namespace Portals.ObroLin.SharedKernel.CQRS
{
    public interface ICommand : IRequest<CommandResult>
    {
    }

    public interface ICommandHandler<TCommand> : IRequestHandler<TCommand, CommandResult> where TCommand : ICommand
    {
    }

    public interface IQuery<TResult> : IRequest<TResult>
    {
    }

    public interface IQueryHandler<TQuery, TResult> : IRequestHandler<TQuery, TResult> where TQuery : IQuery<TResult>
    {
    }
}
