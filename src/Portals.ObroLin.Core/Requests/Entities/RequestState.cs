/*
 * Request approval states; each Description supplies a readable label, such as Pending Approval
 * for Pending.
 */
using System.ComponentModel;

namespace Portals.ObroLin.Core.Requests.Entities
{
    public enum RequestState
    {
        [Description("Pending Approval")]
        Pending = 1,
        [Description("Accepted")]
        Accepted,
        [Description("Rejected")]
        Rejected,
    }
}
