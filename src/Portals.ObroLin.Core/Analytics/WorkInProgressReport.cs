/*
 * Holds embed markup and a source address for a work-in-progress report. Unlike Report, both
 * strings have public setters and can change after construction.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;

namespace Portals.ObroLin.Core.Analytics
{
    public class WorkInProgressReport : Entity, IAggregateRoot
    {
        public string IframeCode { get; set; }
        public string Src { get; set; }

        protected WorkInProgressReport() { }
        public WorkInProgressReport(string iframeCode, string src)
        {
            IframeCode = iframeCode;
            Src = src;
        }
    }
}
