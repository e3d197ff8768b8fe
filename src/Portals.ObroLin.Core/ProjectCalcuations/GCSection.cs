/*
 * Holds the general contractor's project inputs as Property values plus a set of trade selections,
 * and derives schedule, budget, bidding and RFI cost figures from them. The bid and RFI figures
 * all scale with the number of trades marked "Required", so they depend on the selections set
 * through SetTrades. Init seeds an empty trade set and every property from blueprints; Update
 * overwrites the properties with input values and then rebuilds the trade set from the input
 * pairs. FactorySection reads PanelizedExteriorSkin from this section.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Portals.ObroLin.SharedKernel.Extensions;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class GCSection : BaseSection
    {
        public SectionOwnership Ownership { get; set; }
        public virtual Property<string> ProjectState { get; set; }
        public virtual Property<int?> PanelizedExteriorSkin { get; set; }
        public virtual Property<int?> TotalGSF { get; set; }
        public virtual Property<int?> NumberOfUnitsOrKeys { get; set; }
        public virtual Property<int?> TotalConstructionDurationMonths { get; set; }
        public virtual Property<int> DailyWorkingHours { get; set; }
        public virtual Property<int> WorkingDaysOfWeek { get; set; }
        public virtual Property<int> ExteriorSkinInstallDurationInWeeks { get; set; }
        public virtual Property<int> MonthlyGCBudget { get; set; }
        public virtual Property<int> BidsPerSub { get; private set; }
        public virtual Property<int> CostPerHour { get; private set; }
        public virtual Property<double> HoursPerBid { get; private set; }
        public virtual Property<int> RFIsPerSub { get; private set; }
        public virtual Property<int> CostPerFRI { get; private set; }
        public virtual ICollection<TradeSelection> TradesSelections { get; set; } = new HashSet<TradeSelection>();

        /// <summary>
        /// Weeks divided by 4.33 weeks per month, e.g. 13 weeks gives about 3.002 months; the
        /// double result is cast to decimal.
        /// </summary>
        public decimal? GetExteriorSkinInstallDurationInMonths()
        {
            return (decimal)((1.0 * ExteriorSkinInstallDurationInWeeks.Value) / 4.33);
        }
        
        /// <summary>
        /// Same 4.33 factor, truncated to int: 100,000 a month gives 23,094 a week.
        /// </summary>
        public int GetWeeklyGCBudget()
        {
            return (int)((1.0 * MonthlyGCBudget.Value) / 4.33);
        }

        /// <summary>
        /// Contracted subs × bids per sub, e.g. 5 × 3 = 15.
        /// </summary>
        public int? GetTotalRequiredBids()
        {
            return GetTotalContractedSubs() * BidsPerSub.Value;
        }

        /// <summary>
        /// Counts only selections whose value equals exactly "Required", compared case-sensitively.
        /// </summary>
        public int GetTotalContractedSubs()
        {
            return TradesSelections.Where(ts => ts.Selection.Value == "Required").Count();
        }

        /// <summary>
        /// Int hourly cost × double hours, e.g. 60 × 2.5 = 150.
        /// </summary>
        public double GetCostPerBid()
        {
            return CostPerHour.Value * HoursPerBid.Value;
        }

        /// <summary>
        /// Required bids × cost per bid: 15 bids at 150 each gives 2,250.
        /// </summary>
        public double? GetTotalCostReductionByReducingBids()
        {
            return GetTotalRequiredBids() * GetCostPerBid();
        }

        /// <summary>
        /// Cost per RFI × contracted subs × RFIs per sub, e.g. 200 × 5 × 4 = 4,000.
        /// </summary>
        public int? GetTotalRFICost()
        {
            return CostPerFRI.Value * GetTotalContractedSubs() * RFIsPerSub.Value;
        }

        public void Init(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {
            // Starts the trade collection from an empty set of selections.
            SetTrades(new List<TradeSelection>());

            ProjectState = GetStringProperty(propertyBluePrints.Find("GC.ProjectState"));

            PanelizedExteriorSkin = GetIntProperty(propertyBluePrints.Find("GC.PanelizedExteriorSkin")).Nullable();
            TotalGSF = GetIntProperty(propertyBluePrints.Find("GC.TotalGSF")).Nullable();
            NumberOfUnitsOrKeys = GetIntProperty(propertyBluePrints.Find("GC.NumberOfUnitsOrKeys")).Nullable();
            TotalConstructionDurationMonths = GetIntProperty(propertyBluePrints.Find("GC.TotalConstructionDurationMonths")).Nullable();
            DailyWorkingHours = GetIntProperty(propertyBluePrints.Find("GC.DailyWorkingHours"));
            WorkingDaysOfWeek = GetIntProperty(propertyBluePrints.Find("GC.WorkingDaysOfWeek"));
            ExteriorSkinInstallDurationInWeeks = GetIntProperty(propertyBluePrints.Find("GC.ExteriorSkinInstallDurationInWeeks"));
            MonthlyGCBudget = GetIntProperty(propertyBluePrints.Find("GC.MonthlyGCBudget"));
            BidsPerSub = GetIntProperty(propertyBluePrints.Find("GC.BidsPerSub"));
            CostPerHour = GetIntProperty(propertyBluePrints.Find("GC.CostPerHour"));
            HoursPerBid = GetDoubleProperty(propertyBluePrints.Find("GC.HoursPerBid"));
            RFIsPerSub = GetIntProperty(propertyBluePrints.Find("GC.RFIsPerSub"));
            CostPerFRI = GetIntProperty(propertyBluePrints.Find("GC.CostPerFRI"));

            Ownership = SectionOwnership.ActorFilledByActor;
        }

        public void SetTrades(IEnumerable<TradeSelection> tradeSelections)
        {
            // Hands the incoming selections to ComplexUpdate with TradeKey as the matching key;
            // the three trailing arguments are passed as null.
            this.TradesSelections.ComplexUpdate(tradeSelections, ts => ts.TradeKey, null, null, null);
        }

        /// <summary>
        /// Ownership is copied directly; input.TradesSelections must be non-null, since Select
        /// throws on null, and it is enumerated again for each lookup in the loop below.
        /// </summary>
        public void Update(GCSectionInput input, ProjectCalculationActors updatedBy)
        {
            this.Ownership = input.Ownership;

            ProjectState = ProjectState.Update(input.ProjectState, updatedBy);
            PanelizedExteriorSkin = PanelizedExteriorSkin.Update(input.PanelizedExteriorSkin, updatedBy);

            TotalGSF = TotalGSF.Update(input.TotalGSF, updatedBy);
            NumberOfUnitsOrKeys = NumberOfUnitsOrKeys.Update(input.NumberOfUnitsOrKeys, updatedBy);
            TotalConstructionDurationMonths = TotalConstructionDurationMonths.Update(input.TotalConstructionDurationMonths, updatedBy);
            DailyWorkingHours = DailyWorkingHours.Update(input.DailyWorkingHours, updatedBy);
            WorkingDaysOfWeek = WorkingDaysOfWeek.Update(input.WorkingDaysOfWeek, updatedBy);
            ExteriorSkinInstallDurationInWeeks = ExteriorSkinInstallDurationInWeeks.Update(input.ExteriorSkinInstallDurationInWeeks, updatedBy);
            MonthlyGCBudget = MonthlyGCBudget.Update(input.MonthlyGCBudget, updatedBy);
            BidsPerSub = BidsPerSub.Update(input.BidsPerSub, updatedBy);
            CostPerHour = CostPerHour.Update(input.CostPerHour, updatedBy);
            HoursPerBid = HoursPerBid.Update(input.HoursPerBid, updatedBy);
            RFIsPerSub = RFIsPerSub.Update(input.RFIsPerSub, updatedBy);
            CostPerFRI = CostPerFRI.Update(input.CostPerFRI, updatedBy);


            // Trades updating
            var tradesSelections = input.TradesSelections.Select(ts => TradeSelection.FromKeyAndValue(ts.Key, ts.Value));

            // Update the trades
            this.SetTrades(tradesSelections);

            // Now update the selection values
            foreach(var ts in this.TradesSelections)
            {
                // First throws InvalidOperationException if a trade in the collection has no pair
                // with its key in the input; with duplicate keys the first pair wins. Re-applying
                // the value through Selection.Update passes updatedBy, which the FromKeyAndValue
                // step does not.
                var val = input.TradesSelections.First(ts2 => ts2.Key == ts.TradeKey).Value;
                ts.Selection = ts.Selection.Update(val, updatedBy);
            }
        }
    }
}
