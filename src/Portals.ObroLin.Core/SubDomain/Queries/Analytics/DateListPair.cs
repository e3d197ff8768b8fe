/*
 * Pairs a period start date with the items that fall in it; the analytics handlers build one per
 * day, week or month group.
 */
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class DateListPair<T>
    {
        public DateTime StartDate { get; set; }
        public IEnumerable<T> List { get; set; }

        public DateListPair(DateTime startDate, IEnumerable<T> list)
        {
            StartDate = startDate;
            List = list;
        }
    }
}
