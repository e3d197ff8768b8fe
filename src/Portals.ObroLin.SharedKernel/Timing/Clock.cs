/*
 * Single source of the current local time and of today's date at midnight.
 */
using System;

namespace Portals.ObroLin.SharedKernel.Timing
{
    public static class Clock
    {
        public static DateTime Now => DateTime.Now;

        public static DateTime Today => Now.Date;
    }
}
