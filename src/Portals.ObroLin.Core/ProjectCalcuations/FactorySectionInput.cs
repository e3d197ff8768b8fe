/*
 * Plain carrier of the values FactorySection.Update copies into its properties, one field per
 * property plus Ownership; FactoryCrewSize is the only nullable field, matching the section's int?
 * crew size.
 */
namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class FactorySectionInput
    {
        public SectionOwnership Ownership { get; set; }
        public string FactoryState { get; set; }
        public int AveragePanelSize { get; set; }
        public double FactoryOutputPanelDay { get; set; }
        public int FactoryWorkingDaysPerWeek { get; set; }
        public int DailyWorkingHours { get; set; }
        public int StationsOnFactoryLine { get; set; }
        public int? FactoryCrewSize { get; set; }
        public double FactoryCostPerManHour { get; set; }
        public double StateFactoryWCRate { get; set; }
        public double FactoryWasteFactor { get; set; }
        public double FactoryWastePer1000SQFT { get; set; }
        public double CYPerDumpster { get; set; }
    }
}
