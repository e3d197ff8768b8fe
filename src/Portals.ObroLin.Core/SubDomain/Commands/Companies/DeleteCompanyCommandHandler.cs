/*
 * Deletes a company only when it has no employees. The handler builds
 * DeleteCompanyCommandValidator itself with its own repository and runs it. If validation fails,
 * the validator's messages are returned as a failure. Otherwise the handler deletes the company by
 * Id and saves through the unit of work.
 */
using FluentValidation;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Companies
{
    public class DeleteCompanyCommandValidator : AbstractValidator<DeleteCompanyCommand>
    {
        private readonly IRepository<Company> _repository;

        public DeleteCompanyCommandValidator(IRepository<Company> repository)
        {
            // The rule loads the company to count its employees, so each run reads the current
            // data from the repository.
            RuleFor(a => a.Id).MustAsync(HaveNoEmployees).WithMessage("Cannot delete a company with existing employees. Please change employees companies first");
            _repository = repository;
        }

        private async Task<bool> HaveNoEmployees(Guid companyId, CancellationToken arg2)
        {
            var company = await _repository.GetByIdAsync(companyId);
            // A company with one or more employees fails with the message above; a company with
            // zero employees passes.
            return company.Employees.Count == 0;
        }
    }

    internal class DeleteCompanyCommandHandler : ICommandHandler<DeleteCompanyCommand>
    {
        private readonly IRepository<Company> _repository;
        private readonly IUnitOfWork _unitOfWork;

        public DeleteCompanyCommandHandler(IRepository<Company> repository,
           IUnitOfWork unitOfWork)
        {
            _repository = repository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(DeleteCompanyCommand command, CancellationToken cancellationToken)
        {
            // Building the validator here makes the employee check part of the handler itself, so
            // it runs whenever the handler runs.
            var validator = new DeleteCompanyCommandValidator(_repository);
            var result = validator.Validate(command);
            if (!result.IsValid)
            {
                return CommandResult.Failure(result.Errors.Select(e => e.ErrorMessage));
            }
            // The company is removed by Id, and SaveChangesAsync on the unit of work follows to
            // commit the removal.
            _repository.Delete(command.Id);
            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();
        }
    }
}
