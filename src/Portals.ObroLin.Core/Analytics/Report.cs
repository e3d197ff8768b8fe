/*
 * Stores a named report together with its attached file. Name and File can be set only by the
 * public constructor, and the protected empty one leaves both null.
 */
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;

namespace Portals.ObroLin.Core.Analytics
{
    public class Report : Entity, IAggregateRoot
    {
        public string Name { get; private set; }
        public virtual TelroriaFile File { get; private set; }

        protected Report() { }
        public Report(string name, TelroriaFile file)
        {
            Name = name;
            File = file;
        }
    }
}
