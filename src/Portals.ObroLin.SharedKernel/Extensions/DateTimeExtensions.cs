/*
 * Date helpers returning the start of the week or month at midnight.
 */
using System;

namespace Portals.ObroLin.SharedKernel.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime GetWeekStart(this DateTime date)
        {
            // Weeks start on Sunday because DayOfWeek.Sunday is 0; a Wednesday steps back 3 days.
            return date.Date.AddDays(-(int)date.DayOfWeek);
        }

        public static DateTime GetMonthStart(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }
    }
}
