/*
 * Defines the input for creating a project and the FluentValidation rules it must pass. The
 * project owner and each extra assignee must be identified in exactly one way: by an existing user
 * id, or by an email for someone who is not yet registered. Any email given must be well-formed
 * and must not match a stored user, which is checked through an asynchronous repository lookup.
 * The command validator builds the assignee validator with its own user repository, so both run
 * their lookups against the same store.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.SharedKernel.CQRS;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using Portals.ObroLin.SharedKernel.Domain.Repositories;

namespace Portals.ObroLin.Core.SubDomain.Commands.Projects
{
	public class CreateProjectCommand : ICommand
	{
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string CompanyName { get; set; }
		public string ProjectName { get; set; }
		public string Phone { get; set; }
		public ProjectStatus Status { get; set; }
		public string IframeCode1 { get; set; }
		public string IframeCode2 { get; set; }
		public string IframeCode3 { get; set; }
		public string PanelTicketDirectoryIFrame { get; set; }
		public Guid UserId { get; set; }
		public decimal Value { get; set; }

		/// <summary>
		/// Defaults to an empty list so that RuleForEach has a sequence to walk when a caller
		/// leaves this unset.
		/// </summary>
		public IEnumerable<CreateProjectAssignee> OtherAssignees { get; set; } = new List<CreateProjectAssignee>();
	}

	public class CreateProjectAssignee
	{
		public Guid? Id { get; set; }
		public Guid? UserId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string CompanyName { get; set; }
		public string Phone { get; set; }
	}

	public class CreateProjectCommandValidator : AbstractValidator<CreateProjectCommand>
	{
		private readonly IRepository<User> _userRepository;

		public CreateProjectCommandValidator(IRepository<User> userRepository)
		{
			_userRepository = userRepository;

			RuleFor(_ => _.UserId)
				.NotEqual(default(Guid))
				.When(a => string.IsNullOrEmpty(a.Email));

			RuleFor(_ => _.Email)
				.NotEmpty()
				.When(a => a.UserId == default(Guid));

			RuleFor(_ => _.Email)
				.Empty()
				.When(a => a.UserId != default(Guid));

			// This chain has no When, so it runs for every command; because of MustAsync the
			// validator is meant to be run through ValidateAsync.
			RuleFor(_ => _.Email)
				.EmailAddress()
				.MustAsync(HaveNonExistingUser)
				.WithMessage("An email is submitted as a non registered user but the user exists in the system.");

			RuleForEach(_ => _.OtherAssignees)
				.SetValidator(new CreateProjectAssigneeValidator(_userRepository))
				.WithMessage("An email is submitted as a non registered user but the user exists in the system.");
		}

		/// <summary>
		/// Returns true only when no stored user has an Email equal to the submitted value.
		/// </summary>
		private async Task<bool> HaveNonExistingUser(CreateProjectCommand c, string email, CancellationToken arg2)
		{
			return !await _userRepository.AnyAsync(u => u.Email == email);
		}
	}

	public class CreateProjectAssigneeValidator : AbstractValidator<CreateProjectAssignee>
	{
		private readonly IRepository<User> _userRepository;

		public CreateProjectAssigneeValidator(IRepository<User> userRepository)
		{
			_userRepository = userRepository;

			// UserId is nullable here, so NotEmpty rejects both null and Guid.Empty, but the Email
			// rules test HasValue, so a Guid.Empty id still counts as present and then requires an
			// empty Email.
			RuleFor(_ => _.UserId)
				.NotEmpty()
				.When(a => string.IsNullOrEmpty(a.Email));

			RuleFor(_ => _.Email)
				.NotEmpty()
				.When(a => !a.UserId.HasValue);

			RuleFor(_ => _.Email)
				.Empty()
				.When(a => a.UserId.HasValue);

			RuleFor(_ => _.Email)
				.EmailAddress()
				.MustAsync(HaveNonExistingUser)
				.WithMessage("An email is submitted as a non registered user but the user exists in the system.");
		}

		private async Task<bool> HaveNonExistingUser(CreateProjectAssignee c, string email, CancellationToken arg2)
		{
			return !await _userRepository.AnyAsync(u => u.Email == email);
		}
	}
}
