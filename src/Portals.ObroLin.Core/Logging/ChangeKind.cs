/*
 * Kinds of entity change, numbered 1 to 3.
 */
using Portals.ObroLin.Core;

namespace Portals.ObroLin.Core.Logging
{
    public enum ChangeKind
    {
        Added = 1,
        Deleted = 2,
        Modified = 3
    }
}
