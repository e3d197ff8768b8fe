/*
 * Defines the command for creating an analytics report from a name and a file, its validation
 * rules and its handler. The validator needs a non-empty name and a non-null file, and passes the
 * file to TelroriaFileValidator, which needs a name and a physical path. The handler does no
 * validation itself: it builds the Report, adds it to the repository and saves through the unit of
 * work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Analytics
{
    public class CreateReportCommand : ICommand
    {
        public string Name { get; set; }
        public TelroriaFile File { get; set; }
    }

    internal class TelroriaFileValidator : AbstractValidator<TelroriaFile>
    {
        public TelroriaFileValidator()
        {
            RuleFor(_ => _.Name)
                .NotEmpty();

            RuleFor(_ => _.PhysicalPath)
                .NotEmpty();
        }
    }

    public class CreateReportCommandValidator : AbstractValidator<CreateReportCommand>
    {
        public CreateReportCommandValidator()
        {
            RuleFor(_ => _.Name)
                .NotEmpty();

            // FluentValidation does not run child validators on a null value, so a missing File
            // reports only the NotNull failure.
            RuleFor(_ => _.File)
                .NotNull()
                .SetValidator(new TelroriaFileValidator());
        }
    }

    internal class CreateReportCommandHandler : ICommandHandler<CreateReportCommand>
    {
        private readonly IRepository<Report> _repository;
        private readonly IUnitOfWork _unitOfWork;

        public CreateReportCommandHandler(IRepository<Report> repository,
            IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(CreateReportCommand command, CancellationToken cancellationToken)
        {
            var report = new Report(command.Name, command.File);

            _repository.Add(report);

            // The cancellation token is not passed on, so the save runs to completion once
            // started.
            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();

        }
    }
}
