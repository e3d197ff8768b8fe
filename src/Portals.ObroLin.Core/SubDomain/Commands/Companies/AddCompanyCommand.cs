/*
 * Creates a company. AddCompanyValidator requires a name and a CompanyType other than Unselected.
 * AddCompanyCommandHandler then builds the Company, adds it to the repository and commits through
 * the unit of work.
 */
using FluentValidation;
using MediatR;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.Repositories;
using System.Threading;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.SubDomain.Commands.Companies
{
    public class AddCompanyCommand : ICommand
    {
        public string Name { get; set; }

        public CompanyType CompanyType { get; set; }

        /// <summary>
        /// Not validated, so it may arrive null or empty and is passed to the Company constructor
        /// as it is.
        /// </summary>
        public string TelroriaNo { get; set; }
    }

    public class AddCompanyValidator : AbstractValidator<AddCompanyCommand>
    {
        public AddCompanyValidator()
        {
            RuleFor(e => e.Name).NotEmpty();
            // Rejects only CompanyType.Unselected; any other value passes.
            RuleFor(e => e.CompanyType).NotEqual(CompanyType.Unselected);
        }
    }

    internal class AddCompanyCommandHandler : ICommandHandler<AddCompanyCommand>
    {
        private readonly IRepository<Company> _companyRepository;
        private readonly IUnitOfWork _unitOfWork;

        public AddCompanyCommandHandler(IRepository<Company> companyRepository,
            IUnitOfWork unitOfWork)
        {
            _companyRepository = companyRepository;
            _unitOfWork = unitOfWork;
        }

        public async Task<CommandResult> Handle(AddCompanyCommand command, CancellationToken cancellationToken)
        {
            var company = new Company(command.Name, command.CompanyType, command.TelroriaNo);
            _companyRepository.Add(company);
            await _unitOfWork.SaveChangesAsync();
            // Success carries no id, so a caller cannot get the new company's key from this
            // result.
            return CommandResult.Success();
        }
    }
}
