/*
 * Holds the numeric id 200 for entity events in logging.
 */
using Portals.ObroLin.Core;

namespace Portals.ObroLin.Core.Logging
{
    internal static class Constants
    {
        public const int EntityEventNumericId = 200;
    }
}
