/*
 * Mirrors the email template store, but its table is empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.Communication.Repositories
{
    internal class SmsTemplateRepository : ISmsTemplateRepository
    {
        private readonly Dictionary<string, string> _templates = new Dictionary<string, string>()
        {
        };

        public Task<string> GetByNameAsync(string name)
        {
            // With no entries, TryGetValue fails for every name, so each call returns a completed
            // task with a null result.
            _templates.TryGetValue(name, out var template);
            return Task.FromResult(template);
        }
    }
}
