/*
 * Lookup contract for SMS text templates, mirroring the email one.
 */
using System.Threading.Tasks;

namespace Portals.ObroLin.Core.Communication.Repositories
{
    public interface ISmsTemplateRepository
    {
        Task<string> GetByNameAsync(string name);
    }
}
