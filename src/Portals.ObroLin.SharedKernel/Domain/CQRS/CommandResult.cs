/*
 * Immutable outcome of a command, built through the static factories: success with optional data,
 * or failure with error messages and no data.
 */
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.SharedKernel.Domain.CQRS
{
    public class CommandResult
    {
        private CommandResult(bool succeeded, object data, IEnumerable<string> errors)
        {
            Succeeded = succeeded;
            Data = data;
            // Errors are copied into an array, so later changes to the passed sequence don't
            // affect the result; a null sequence throws here.
            Errors = errors.ToArray();
        }

        public bool Succeeded { get; }

        public object Data { get; }

        public IReadOnlyCollection<string> Errors { get; }

        public static CommandResult Success() => new CommandResult(true, null, Enumerable.Empty<string>());

        public static CommandResult Success(object data) => new CommandResult(true, data, Enumerable.Empty<string>());

        public static CommandResult Failure(IEnumerable<string> errors) => new CommandResult(false, null, errors);
    }
}
