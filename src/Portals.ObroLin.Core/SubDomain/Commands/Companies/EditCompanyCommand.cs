/*
 * Changes the name, type and TelroriaNo of an existing company. EditCompanyValidator checks the
 * name and type. EditCompanyCommandHandler loads the company by Id, applies the new values through
 * UpdateCompany and saves through the unit of work.
 */
using FluentValidation;
using MediatR;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Companies
{
   

    public class EditCompanyCommand : ICommand
    {
        public string Name { get; set; }

        public CompanyType CompanyType { get; set; }

        public string TelroriaNo { get; set; }
        public Guid Id { get; set; }
    }

    /// <summary>
    /// Only Name and CompanyType are checked. Id and TelroriaNo are not, so TelroriaNo can be set
    /// to null or empty.
    /// </summary>
    public class EditCompanyValidator : AbstractValidator<EditCompanyCommand>
    {
        public EditCompanyValidator()
        {
            RuleFor(e => e.Name).NotEmpty();
            RuleFor(e => e.CompanyType).NotEqual(CompanyType.Unselected);
        }
    }

    internal class EditCompanyCommandHandler : ICommandHandler<EditCompanyCommand>
    {
        private readonly IRepository<Company> _companyRepository;
        private readonly IUnitOfWork _unitOfWork;

        public EditCompanyCommandHandler(IRepository<Company> companyRepository,
            IUnitOfWork unitOfWork)
        {
            _companyRepository = companyRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(EditCompanyCommand command, CancellationToken cancellationToken)
        {
            // No repository update call is made. The changes that UpdateCompany makes to the
            // loaded entity are written by SaveChangesAsync.
            var company = await _companyRepository.GetByIdAsync(command.Id);
            company.UpdateCompany(command.Name, command.CompanyType, command.TelroriaNo);
            await _unitOfWork.SaveChangesAsync();
            return CommandResult.Success();
        }
    }
}
