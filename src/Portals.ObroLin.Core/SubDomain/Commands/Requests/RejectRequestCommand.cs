/*
 * Rejects an access request by its id. The command carries only that id. Its handler loads the
 * matching AccessRequest, lets the entity change its own state through Reject, then saves that
 * change through the unit of work.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Authentication;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Requests
{
	/// <summary>
	/// Immutable message whose id, set at construction, names the AccessRequest to reject.
	/// </summary>
	public class RejectRequestCommand : ICommand
	{
		public RejectRequestCommand(Guid id)
		{
			Id = id;
		}

		public Guid Id { get; }
	}

	public class RejectRequestCommandHandler : ICommandHandler<RejectRequestCommand>
	{
		private readonly IRepository<AccessRequest> _requestRepository;
		private readonly ICurrentUserIdentity _currentUserIdentity;
		private readonly IUnitOfWork _unitOfWork;
		private readonly IRepository<User> _userRepository;

		public RejectRequestCommandHandler(
			IRepository<AccessRequest> repository,
			IUnitOfWork unitOfWork,
			ICurrentUserIdentity currentUserIdentity,
			IRepository<User> userRepository
			)
		{
			_requestRepository = repository;
			_currentUserIdentity = currentUserIdentity;
			_unitOfWork = unitOfWork;
			_userRepository = userRepository;
		}

		public async Task<CommandResult> Handle(RejectRequestCommand command, CancellationToken cancellationToken)
		{
			var request = await _requestRepository.GetByIdAsync(command.Id);

			request.Reject();

			// Reject only changes the loaded entity in memory, so this save must come after it to
			// store the rejection.
			await _unitOfWork.SaveChangesAsync();

			// Reached only once loading, rejecting and saving have all finished without throwing.
			return CommandResult.Success();
		}
	}
}
