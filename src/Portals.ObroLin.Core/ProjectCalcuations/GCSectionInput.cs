/*
 * Plain carrier of the values GCSection.Update applies, with nullable fields for the area, unit
 * and duration inputs that the section stores as int? properties.
 */
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class GCSectionInput
    {
        public SectionOwnership Ownership { get; set; }
        public string ProjectState { get; set; }
        public int? PanelizedExteriorSkin { get; set; }
        public int? TotalGSF { get; set; }
        public int? NumberOfUnitsOrKeys { get; set; }
        public int? TotalConstructionDurationMonths { get; set; }
        public int DailyWorkingHours { get; set; }
        public int WorkingDaysOfWeek { get; set; }
        public int ExteriorSkinInstallDurationInWeeks { get; set; }
        public int MonthlyGCBudget { get; set; }
        public int BidsPerSub { get; set; }
        public int CostPerHour { get; set; }
        public double HoursPerBid { get; set; }
        public int RFIsPerSub { get; set; }
        public int CostPerFRI { get; set; }
        /// <summary>
        /// Each pair is a trade key and its selection text; keys are matched against the section's
        /// TradeKey, and only the value "Required" counts toward contracted subs.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> TradesSelections { get; set; }
    }
}
