/*
 * Turns sparse date-amount lists into gap-free chart series of 30 daily, 20 weekly and 12 monthly
 * points, each counting back from Clock.Today, newest first. Each slot takes the amount of the
 * first input entry whose time-stripped date equals the slot start, or 0 if none matches. The
 * series are deferred LINQ queries: the slot dates are fixed when the object is built, but the
 * lookups run each time a series is enumerated, against the input sequences it still references.
 */
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Timing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class AnalyticsChartDto
    {
        public AnalyticsChartDto(
            IEnumerable<DateAmountPair> weekly,
            IEnumerable<DateAmountPair> monthly, 
            IEnumerable<DateAmountPair> daily)
        {
            SetDataAndFillTheGaps(weekly, monthly, daily);
        }
        public IEnumerable<DateAmountPair> Weekly { get; set; }
        public IEnumerable<DateAmountPair> Monthly { get; set; }
        
        public IEnumerable<DateAmountPair> Daily { get; set; }

        private void SetDataAndFillTheGaps(IEnumerable<DateAmountPair> weekly, IEnumerable<DateAmountPair> monthly, IEnumerable<DateAmountPair> daily)
        {
            var today = Clock.Today;
            var startOfWeek = today.GetWeekStart();
            var startOfMonth = today.GetMonthStart();
            
            // Offset 0 is today and offset 29 is 29 days back; duplicate input dates are ignored
            // after the first match.
            Daily = Enumerable.Range(0, 30).Select(offset =>
            {
                var loopDay = today.Subtract(TimeSpan.FromDays(offset));
                return new DateAmountPair(loopDay, daily.FirstOrDefault(d => d.Date.Date == loopDay)?.Amount ?? 0);
            });
            
            Weekly = Enumerable.Range(0, 20).Select(offset =>
            {
                // Steps back 7 days from the current week start, so the oldest of the 20 points
                // lies 133 days before it; weekly input dates must equal these exact week starts
                // or they count as 0.
                var loopStartOfWeek = startOfWeek.Subtract(TimeSpan.FromDays(offset * 7));
                return new DateAmountPair(loopStartOfWeek, weekly.FirstOrDefault(d => d.Date.Date == loopStartOfWeek)?.Amount ?? 0);
            });
            
            Monthly = FillMonthlyGaps(monthly, startOfMonth);

        }


        /// <summary>
        /// Yields startOfMonth and the 11 month starts before it, e.g. offset 3 gives the start
        /// three months earlier via AddMonths(-3); if startOfMonth carries a time of day, no
        /// time-stripped input date can match.
        /// </summary>
        public static IEnumerable<DateAmountPair> FillMonthlyGaps(IEnumerable<DateAmountPair> monthly, DateTime startOfMonth)
        {
            return Enumerable.Range(0, 12).Select(offset =>
            {
                var loopStartOfMonth = startOfMonth.AddMonths(0 - offset);

                return new DateAmountPair(loopStartOfMonth,
                    monthly.FirstOrDefault(d => d.Date.Date == loopStartOfMonth)?.Amount ?? 0);
            });
        }
    }

    public class DateAmountPair
    {
        public DateAmountPair()
        {

        }

        public DateAmountPair(DateTime Date, int Amount)
        {
            this.Date = Date;
            this.Amount = Amount;
        }
        public DateTime Date { get; set; }
        public int Amount { get; set; }

    }

}
