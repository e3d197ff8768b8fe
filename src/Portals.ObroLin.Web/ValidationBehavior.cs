/*
 * Runs as a MediatR pipeline step that checks each request before its handler. It checks
 * DataAnnotations attributes first, then runs every registered FluentValidation validator, and
 * collects all failures together. With no failures the handler runs. Otherwise, a request whose
 * response type is exactly CommandResult gets a failure result listing the messages, and any other
 * request throws ValidationException.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Results;
using MediatR;
using Portals.ObroLin.SharedKernel.Domain.CQRS;
using ValidationException = FluentValidation.ValidationException;

namespace Portals.ObroLin.Web
{
    public class ValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
    {
        private readonly IEnumerable<IValidator<TRequest>> _validators;

        public ValidationBehavior(IEnumerable<IValidator<TRequest>> validators)
        {
            _validators = validators;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            var annotationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true checks every attribute, not only Required; the boolean result is
            // ignored because failures are read from the list.
            Validator.TryValidateObject(request, new ValidationContext(request), annotationResults, true);
            // An annotation result with no member names gives a failure with a null property name.
            var failures = annotationResults.Select(r => new ValidationFailure(r.MemberNames.FirstOrDefault(), r.ErrorMessage)).ToList();
            foreach (var validator in _validators)
            {
                failures.AddRange((await validator.ValidateAsync(request, cancellationToken)).Errors);
            }

            if (failures.Count == 0)
            {
                return await next();
            }

            // An exact type match, so a type derived from CommandResult falls through to the
            // throw.
            if (typeof(TResponse) == typeof(CommandResult))
            {
                return (TResponse)(object)CommandResult.Failure(failures.Select(f => f.ErrorMessage));
            }

            throw new ValidationException(failures);
        }
    }
}
