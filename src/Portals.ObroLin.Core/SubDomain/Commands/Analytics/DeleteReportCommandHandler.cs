/*
 * Deletes an analytics report. It loads the report by id, removes its file from disk if the file
 * is present, then deletes the entity and saves. The file goes before the database save, so a
 * failed save leaves the record without its file.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    internal class DeleteReportCommandHandler : ICommandHandler<DeleteReportCommand>
    {
        private readonly IRepository<Report> _reportsRepository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteReportCommandHandler(IRepository<Report> reportsRepository, IUnitOfWork unitOfWork)
        {
            _reportsRepository = reportsRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(DeleteReportCommand command, CancellationToken cancellationToken)
        {
            var report = await _reportsRepository.GetByIdAsync(command.Id);

            // PhysicalPath is joined under wwwroot in the process's current directory. If
            // PhysicalPath is rooted, Path.Combine returns it unchanged and the wwwroot prefix is
            // dropped.
            string path = Path.Combine(Directory.GetCurrentDirectory(), "wwwroot", report.File.PhysicalPath);
            // A file that is already gone does not stop the record from being deleted.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            _reportsRepository.Delete(report);

            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();

        }

    }
}
