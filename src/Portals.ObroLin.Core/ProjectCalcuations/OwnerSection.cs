/*
 * Holds the owner's development costs, revenue assumptions and financing rates as blueprint-backed
 * properties and derives budget and revenue figures from them. Init builds every property from the
 * blueprint list under keys prefixed with Owner and sets a starting ownership; Update later
 * overwrites the ownership and replaces each property from an OwnerSectionInput. The per-GSF and
 * revenue getters read TotalGSF and NumberOfUnitsOrKeys from the GCSection of the
 * ProjectCalculation passed in. They return null for a zero divisor or zero revenue and turn any
 * exception into null, while GetTotalDevelopmentBudget has no such guard.
 */
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.ProjectCalcuations
{

    public class OwnerSection : BaseSection
    {
        #region properties
        /// <summary>
        /// Set to ActorFilledByActor by Init and overwritten with the caller's value on every
        /// Update; it is a plain value, not a tracked Property.
        /// </summary>
        public SectionOwnership Ownership { get; set; }
        public virtual Property<double> LandCost { get; set; }
        public virtual Property<double?> AEFees { get; set; }
        public virtual Property<double> ImpactFees { get; set; }
        public virtual Property<int> OtherDevelopmentCosts { get; set; }
        public virtual Property<int?> TotalConstructionBudget { get; set; }
        public virtual Property<int?> ExteriorSkinBudget { get; set; }
        public virtual Property<string> RevenueType { get; set; }
        public virtual Property<int> AvgDailyRate { get; set; }
        public virtual Property<int> OccupancyRate { get; set; }
        public virtual Property<double> MonthlyLeaseRate { get; private set; }
        public virtual Property<int> LoanToValue { get; private set; }
        public virtual Property<double> AnnualCostOfEquity { get; private set; }
        public virtual Property<double> AnnualCostOfDebt { get; private set; }
        #endregion

        #region Computed Properties
        /// <summary>
        /// Adds land, A/E fees, impact fees, other costs and the construction budget as doubles,
        /// treating a null A/E fee or budget as 0. The (int) cast truncates the total, so
        /// 1,000,000.9 becomes 1,000,000. No null is returned here, and there is no try block, so a
        /// missing property throws to the caller.
        /// </summary>
        public int? GetTotalDevelopmentBudget()
        {
            var items = new List<double>();
            items.Add(LandCost.Value);

            items.Add(AEFees.Value ?? 0);

            items.Add(ImpactFees.Value);
            items.Add(OtherDevelopmentCosts.Value);

            items.Add(TotalConstructionBudget.Value ?? 0);

            return (int)items.Sum();
        }

        public int? GetConstructionBudgetOverGSF(ProjectCalculation pc)
        {
            try
            {
                var gsf = pc.GCSection.TotalGSF.Value;
                // A zero gross square footage returns null instead of dividing by zero.
                if (gsf == default(int))
                {
                    return null;
                }

                // A null construction budget makes the inner Value throw, and the catch returns
                // null.
                var budget = TotalConstructionBudget.Value.Value;
                var cbOverGSF = budget / (double?)gsf;

                // For example, 12,000,000 / 48,000 = 250. Math.Round rounds halves to even, so
                // 250.5 would also give 250.
                return (int)Math.Round(cbOverGSF.Value);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Same division as GetConstructionBudgetOverGSF, but over the full development budget, so
        /// land, fees and other costs raise the figure as well. Any exception thrown by
        /// GetTotalDevelopmentBudget is caught here and gives null.
        /// </summary>
        public int? GetDevelopmentBudgetOverGSF(ProjectCalculation pc)
        {
            try
            {
                var gsf = pc.GCSection.TotalGSF.Value;
                if (gsf == default(int))
                {
                    return null;
                }

                var budget = GetTotalDevelopmentBudget().Value;
                var cbOverGSF = budget / (double?)gsf;

                return (int)Math.Round(cbOverGSF.Value);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Full-occupancy revenue is keys × average daily rate, scaled by OccupancyRate, which is
        /// stored as a whole percentage. For example, 120 keys × 150 = 18,000, and at 75 that
        /// becomes 18,000 × 0.75 = 13,500.
        /// </summary>
        public int? GetRevenuePerDay(ProjectCalculation pc)
        {
            try
            {
                var numberOfKeys = pc.GCSection.NumberOfUnitsOrKeys.Value;
                var avgDailyRate = AvgDailyRate.Value;
                var fullRevenuePerDay = numberOfKeys * avgDailyRate;

                // Zero keys or a zero rate returns null rather than 0. A missing key count makes
                // the final Value throw, so it also ends up as null.
                if (fullRevenuePerDay == default(int))
                {
                    return null;
                }

                double occupancyRate = (double)OccupancyRate.Value / 100;
                // The cast truncates any fractional revenue toward zero.
                return (int)(occupancyRate * fullRevenuePerDay).Value;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Picks the revenue model from RevenueType. Only the exact, case-sensitive string "Hotel"
        /// uses daily revenue; any other value, including null, uses lease rate times square
        /// footage.
        /// </summary>
        public int? GetTotalMonthlyLeaseRevenuesFor(ProjectCalculation pc)
        {
            try
            {
                if (RevenueType.Value == "Hotel")
                {
                    // A month is counted as 30 days: 13,500 per day gives 405,000. A null daily
                    // revenue gives null without throwing.
                    return GetRevenuePerDay(pc) * 30;
                }

                // For example, a lease rate of 2.5 × 48,000 GSF = 120,000; fractions are
                // truncated.
                return (int)(MonthlyLeaseRate.Value * pc.GCSection.TotalGSF.Value).Value;
            }
            catch (Exception)
            {
                return default;
            }
        }

        #endregion

        /// <summary>
        /// The three .Nullable() conversions turn the non-nullable blueprint properties into the
        /// Property&lt;double?&gt; and Property&lt;int?&gt; types these fields are declared with.
        /// </summary>
        public void Init(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {
            Ownership = SectionOwnership.ActorFilledByActor;

            LandCost = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".LandCost"));
            AEFees = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".AEFees")).Nullable();
            ImpactFees = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".ImpactFees"));
            OtherDevelopmentCosts = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".OtherDevelopmentCosts"));
            TotalConstructionBudget = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".TotalConstructionBudget")).Nullable();

            ExteriorSkinBudget = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".ExteriorSkinBudget")).Nullable();

            RevenueType = GetStringProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".RevenueType"));
            AvgDailyRate = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".AvgDailyRate"));
            OccupancyRate = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".OccupancyRate"));
            MonthlyLeaseRate = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".MonthlyLeaseRate"));
            LoanToValue = GetIntProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".LoanToValue"));
            AnnualCostOfEquity = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".AnnualCostOfEquity"));
            AnnualCostOfDebt = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Owner) + ".AnnualCostOfDebt"));
        }

        /// <summary>
        /// Unlike the properties, Ownership is assigned directly, so it changes without going
        /// through a Property Update call.
        /// </summary>
        public void Update(OwnerSectionInput input, ProjectCalculationActors updatedBy)
        {
            Ownership = input.Ownership;

            LandCost = LandCost.Update(input.LandCost, updatedBy);
            AEFees = AEFees.Update(input.AEFees, updatedBy);
            ImpactFees = ImpactFees.Update(input.ImpactFees, updatedBy);
            OtherDevelopmentCosts = OtherDevelopmentCosts.Update(input.OtherDevelopmentCosts, updatedBy);
            TotalConstructionBudget = TotalConstructionBudget.Update(input.TotalConstructionBudget, updatedBy);

            ExteriorSkinBudget = ExteriorSkinBudget.Update(input.ExteriorSkinBudget, updatedBy);


            RevenueType = RevenueType.Update(input.RevenueType, updatedBy);
            AvgDailyRate = AvgDailyRate.Update(input.AvgDailyRate, updatedBy);
            OccupancyRate = OccupancyRate.Update(input.OccupancyRate, updatedBy);
            MonthlyLeaseRate = MonthlyLeaseRate.Update(input.MonthlyLeaseRate, updatedBy);
            LoanToValue = LoanToValue.Update(input.LoanToValue, updatedBy);
            AnnualCostOfEquity = AnnualCostOfEquity.Update(input.AnnualCostOfEquity, updatedBy);
            AnnualCostOfDebt = AnnualCostOfDebt.Update(input.AnnualCostOfDebt, updatedBy);

        }
    }

    /// <summary>
    /// Carries one value per OwnerSection property plus the ownership. Only AEFees,
    /// TotalConstructionBudget and ExteriorSkinBudget can be null, matching the nullable section
    /// properties they feed.
    /// </summary>
    public class OwnerSectionInput
    {
        public SectionOwnership Ownership { get; set; }
        public double LandCost { get; set; }
        public double? AEFees { get; set; }
        public double ImpactFees { get; set; }
        public int OtherDevelopmentCosts { get; set; }
        public int? TotalConstructionBudget { get; set; }
        public int? ExteriorSkinBudget { get; set; }
        public string RevenueType { get; set; }
        public int AvgDailyRate { get; set; }
        public int OccupancyRate { get; set; }
        public double MonthlyLeaseRate { get; set; }
        public int LoanToValue { get; set; }
        public double AnnualCostOfEquity { get; set; }
        public double AnnualCostOfDebt { get; set; }
    }
}
