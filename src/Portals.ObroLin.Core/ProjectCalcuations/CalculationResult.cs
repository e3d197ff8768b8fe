/*
 * Immutable value object holding three totals from a project calculation, compared by value
 * through the components GetValues returns.
 */
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class CalculationResult : ValueObject
    {
        public decimal? TotalAnticipatedTimeSavings { get; private set; }
        public decimal TotalCostSaving { get; private set; }
        public decimal TotalAcceleratedRevenue { get; private set; }

        /// <summary>
        /// Adds cost saving and accelerated revenue, then the explicit decimal-to-int cast drops
        /// the fraction: 1500.75 + 200.50 = 1701.25 gives 1701; a sum beyond int range throws
        /// OverflowException.
        /// </summary>
        public int GetTotalSavings() => (int)(TotalCostSaving + TotalAcceleratedRevenue);

        protected CalculationResult()
        {

        }

        public CalculationResult(decimal? totalAnticipatedTimeSavings, 
                                         decimal totalCostSaving, 
                                         decimal totalAcceleratedRevenue)
        {
            TotalAnticipatedTimeSavings = totalAnticipatedTimeSavings;
            TotalCostSaving = totalCostSaving;
            TotalAcceleratedRevenue = totalAcceleratedRevenue;
        }

        /// <summary>
        /// Time savings is nullable and is yielded as null when unset.
        /// </summary>
        protected override IEnumerable<object> GetValues()
        {
            yield return TotalAcceleratedRevenue;
            yield return TotalAnticipatedTimeSavings;
            yield return TotalCostSaving;
        }
    }
}
