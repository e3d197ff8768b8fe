/*
 * Deletes a work-in-progress report by id. It loads the entity, marks it for deletion in the
 * repository and commits through the unit of work. Unlike the file-backed report deletion, nothing
 * on disk is touched.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    internal class DeleteWorkInProgressReportCommandHandler : ICommandHandler<DeleteWorkInProgressReportCommand>
    {
        private readonly IRepository<WorkInProgressReport> _reportsRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteWorkInProgressReportCommandHandler(IRepository<WorkInProgressReport> reportsRepository, IUnitOfWork unitOfWork)
        {
            _reportsRepository = reportsRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(DeleteWorkInProgressReportCommand command, CancellationToken cancellationToken)
        {
            // The handler does no null check of its own, so an unknown id is handled only as far
            // as GetByIdAsync and Delete handle it.
            var report = await _reportsRepository.GetByIdAsync(command.Id);

            _reportsRepository.Delete(report);

            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();

        }

    }  
}
