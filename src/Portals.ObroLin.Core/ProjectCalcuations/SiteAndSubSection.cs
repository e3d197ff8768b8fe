/*
 * Site and sub section of a project calculation: Init fills nine input properties from blueprints,
 * and the Get methods combine them with values from the calculation's factory, GC and owner
 * sections. Install weeks feed the weather delays avoided, which feed the extra revenue, so a null
 * early in that chain gives null at the end.
 */
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class SiteAndSubSection : BaseSection
    {
        public virtual Property<int> CrewSizeForTraditionalInstall { get; private set; }
        public virtual Property<double> CranePicksPerHour { get; private set; }
        public virtual Property<double> CraneHoursPerDay { get; private set; }
        public virtual Property<int> MobilizationAndDemobilizationDaysRequired { get; private set; }
        public virtual Property<int> CrewSizeToInstallPrefabricatedPanels { get; private set; }
        public virtual Property<double> ScaffoldingCostPerSQFT_AZ { get; private set; }
        public virtual Property<double> ScaffoldingCostPerSQFT_CA { get; private set; }
        public virtual Property<double> ScaffoldingMobilization { get; private set; }
        public virtual Property<double> AveWeatherDelayPerMonth { get; private set; }

        public double? GetTotalFieldInstallWeeks(ProjectCalculation pc)
        {
            try
            {
                var panelsPerDay = CranePicksPerHour.Value * CraneHoursPerDay.Value;
                // Example: 4 picks an hour for 8 hours is 32 panels a day, and 500 panels need
                // 15.625 days, rounded up to 16; adding 4 mobilization days and dividing by 5
                // working days a week gives 4 weeks. Only install days are rounded, and zero
                // panels a day yields Infinity or NaN instead of an exception.
                var installDays = Math.Ceiling(pc.FactorySection.GetExpectedNumberOfPanels(pc).Value / panelsPerDay);
                return (installDays + MobilizationAndDemobilizationDaysRequired.Value) / pc.GCSection.WorkingDaysOfWeek.Value;
            }
            catch
            {
                // Any exception thrown while reading the inputs yields null instead.
                return default;
            }
        }

        public int? GetTotalWorkingDays(ProjectCalculation pc)
        {
            // Nothing is caught here, so an exception from either value reaches the caller.
            return pc.GCSection.ExteriorSkinInstallDurationInWeeks.Value * pc.GCSection.WorkingDaysOfWeek.Value;
        }

        public double? GetWeatherDelaysAvoided(ProjectCalculation pc)
        {
            try
            {
                var traditionalDelays = AveWeatherDelayPerMonth.Value * (double)pc.GCSection.GetExteriorSkinInstallDurationInMonths().Value;
                // Dividing install weeks by 4.33 weeks per month puts both counts in months.
                // Example: 2 delays a month over 6 months gives 12 traditional delays; 8.66 weeks
                // is 2 months, giving 4 prefabricated delays, so 8 are avoided.
                var prefabricatedDelays = AveWeatherDelayPerMonth.Value * GetTotalFieldInstallWeeks(pc).Value / 4.33;
                return traditionalDelays - prefabricatedDelays;
            }
            catch
            {
                return default;
            }
        }

        public decimal? GetAdditionalRevenueGainedFromPrefabrication(ProjectCalculation pc)
        {
            var dailyRevenue = (decimal?)pc.OwnerSection.GetTotalMonthlyLeaseRevenuesFor(pc) / 30;
            // The lifted decimal? operators give null if either part is null. Example: 3000 a
            // month is 100 a day, and 8 avoided delays give 800. A non-finite double from
            // GetWeatherDelaysAvoided makes the cast throw OverflowException, which is not caught
            // here.
            return (decimal?)GetWeatherDelaysAvoided(pc) * dailyRevenue;
        }

        public double? GetTotalScaffoldingCostEstimate(ProjectCalculation pc)
        {
            // The match on AZ is case-sensitive, and every other state, null included, takes the
            // CA rate.
            var costPerSquareFoot = pc.GCSection.ProjectState.Value == "AZ" ? ScaffoldingCostPerSQFT_AZ.Value : ScaffoldingCostPerSQFT_CA.Value;
            return pc.GCSection.PanelizedExteriorSkin.Value * costPerSquareFoot;
        }

        public void Init(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {
            CrewSizeForTraditionalInstall = GetIntProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.CrewSizeForTraditionalInstall));
            CranePicksPerHour = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.CranePicksPerHour));
            CraneHoursPerDay = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.CraneHoursPerDay));
            MobilizationAndDemobilizationDaysRequired = GetIntProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.MobilizationAndDemobilizationDaysRequired));
            CrewSizeToInstallPrefabricatedPanels = GetIntProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.CrewSizeToInstallPrefabricatedPanels));
            ScaffoldingCostPerSQFT_AZ = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.ScaffoldingCostPerSQFT_AZ));
            ScaffoldingCostPerSQFT_CA = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.ScaffoldingCostPerSQFT_CA));
            ScaffoldingMobilization = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.ScaffoldingMobilization));
            AveWeatherDelayPerMonth = GetDoubleProperty(propertyBluePrints.Find(PropertyNames.SiteAndSub.AveWeatherDelayPerMonth));
        }
    }
}
