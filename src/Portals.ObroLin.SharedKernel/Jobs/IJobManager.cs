/*
 * Accepts email messages to be sent apart from the caller.
 */
using Portals.ObroLin.SharedKernel.Communication.Email;

namespace Portals.ObroLin.SharedKernel.Jobs
{
    public interface IJobManager
    {
        void Enqueue(EmailMessage message);
    }
}
