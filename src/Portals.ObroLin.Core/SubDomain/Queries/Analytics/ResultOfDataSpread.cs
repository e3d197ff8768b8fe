/*
 * Carries one data set bucketed three ways, each as a sequence of date-and-list pairs.
 * GetProjectDataHandler and GetProjectCalcDataHandler fill all three from the same fetched
 * records.
 */
using System.Collections.Generic;
using Portals.ObroLin.Core.SubDomain.Queries.Analytics;

namespace Portals.ObroLin.Core.SubDomain.Queries.Analytics
{
    public class ResultOfDataSpread<T>
    {

        public IEnumerable<DateListPair<T>> Daily { get; set; }
        
        public IEnumerable<DateListPair<T>> Weekly { get; set; }
        
        public IEnumerable<DateListPair<T>> Monthly { get; set; }

    }
}
