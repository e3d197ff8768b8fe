/*
 * Unit tests of the project calculation savings figures, built in memory without the web host or
 * database. BluePrints reflects every property name constant into a blueprint, with defaults only
 * for the site-and-sub keys, and Portal.StoreCalculation also uses it when the database holds
 * none. CalculationWithInputs fills the GC, factory, owner and other sections, each through its
 * own Update call with its own actor. The tests then read derived values from CalculationResultDto
 * or from the section getters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.SubDomain.Queries.ProjectCalculations;
using Xunit;

namespace Portals.ObroLin.Tests
{
    public class ProjectCalculationTests
    {
        /// <summary>
        /// Defaults are passed to PropertyBluePrint as text; any key missing here gets a null
        /// default.
        /// </summary>
        private static readonly Dictionary<string, string> SiteAndSubDefaults = new Dictionary<string, string>
        {
            { PropertyNames.SiteAndSub.CrewSizeForTraditionalInstall, "8" },
            { PropertyNames.SiteAndSub.CranePicksPerHour, "2" },
            { PropertyNames.SiteAndSub.CraneHoursPerDay, "5" },
            { PropertyNames.SiteAndSub.MobilizationAndDemobilizationDaysRequired, "4" },
            { PropertyNames.SiteAndSub.CrewSizeToInstallPrefabricatedPanels, "5" },
            { PropertyNames.SiteAndSub.ScaffoldingCostPerSQFT_AZ, "3" },
            { PropertyNames.SiteAndSub.ScaffoldingCostPerSQFT_CA, "4" },
            { PropertyNames.SiteAndSub.ScaffoldingMobilization, "10" },
            { PropertyNames.SiteAndSub.AveWeatherDelayPerMonth, "4.33" },
        };

        internal static IEnumerable<PropertyBluePrint> BluePrints()
        {
            // Every public static field of every nested type of PropertyNames becomes a blueprint;
            // each must hold a string, or the cast throws InvalidCastException.
            return typeof(PropertyNames).GetNestedTypes()
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Select(f => (string)f.GetValue(null))
                .Select(name => new PropertyBluePrint(name, SiteAndSubDefaults.GetValueOrDefault(name)));
        }

        private static ProjectCalculation CalculationWithInputs()
        {
            // Starts from an empty calculation over all blueprints; each section is then filled
            // through its own Update with the matching actor.
            var pc = ProjectCalculation.GetEmpty(BluePrints());
            pc.GCSection.Update(new GCSectionInput
            {
                ProjectState = "CA",
                PanelizedExteriorSkin = 20000,
                TotalGSF = 100000,
                NumberOfUnitsOrKeys = 100,
                WorkingDaysOfWeek = 5,
                ExteriorSkinInstallDurationInWeeks = 26,
                MonthlyGCBudget = 43300,
                BidsPerSub = 3,
                CostPerHour = 50,
                HoursPerBid = 4,
                RFIsPerSub = 10,
                CostPerFRI = 100,
                TradesSelections = new[]
                {
                    new KeyValuePair<string, string>("Framing", "Required"),
                    new KeyValuePair<string, string>("Windows", "Required"),
                    new KeyValuePair<string, string>("Siding", "Optional"),
                }
            }, ProjectCalculationActors.GC);
            pc.FactorySection.Update(new FactorySectionInput
            {
                AveragePanelSize = 200,
                FactoryOutputPanelDay = 10,
                FactoryWorkingDaysPerWeek = 5,
                StationsOnFactoryLine = 10,
                DailyWorkingHours = 10,
                FactoryCostPerManHour = 10,
                FactoryCrewSize = 12
            }, ProjectCalculationActors.Factory);
            pc.OwnerSection.Update(new OwnerSectionInput
            {
                LandCost = 1000000,
                AEFees = 500000,
                ImpactFees = 100000,
                OtherDevelopmentCosts = 400000,
                TotalConstructionBudget = 8000000,
                RevenueType = "Apartment",
                MonthlyLeaseRate = 2,
                LoanToValue = 60,
                AnnualCostOfEquity = 15.6,
                AnnualCostOfDebt = 5.2
            }, ProjectCalculationActors.Owner);
            pc.OtherSection.Update(new OtherSectionInput
            {
                SiteWorkerCommute = 40,
                GramsCO2PerMileSource1 = 400,
                MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory = 3,
                MetricTonnesOfCO2Emissions_FactoryToJobSite = 2
            }, ProjectCalculationActors.Creator);
            return pc;
        }

        [Fact]
        public void SavingsResultFollowsTheSectionInputs()
        {
            var pc = CalculationWithInputs();
            // 50 is the second constructor argument, and the expected values below are tied to it.
            var result = new CalculationResultDto(pc, 50);

            Assert.Equal(2.2m, result.TimeRequiredForFactoryProduction);
            Assert.Equal(2.8m, result.TimeRequiredForFieldInstall);
            // The expected 23.2 is the 26-week ExteriorSkinInstallDurationInWeeks input minus the
            // 2.8 weeks expected for field install.
            Assert.Equal(23.2m, result.TimeSavedOnProjectInstall);
            Assert.Equal(2m, result.TimeSavedOnScaffoldingMob);
            Assert.Equal(4.64m, decimal.Round(result.TimeSavedOnWeatherDelays.Value, 2));
            // Figures with long decimal tails are rounded to two places before comparing.
            Assert.Equal(14.92m, decimal.Round(result.TotalAnticipatedTimeSavings.Value, 2));
            Assert.Equal(149200, result.GeneralConditionSaving);
            Assert.Equal(80000m, result.ScaffoldingSavings);
            Assert.Equal(1200m, result.ReducedBids);
            Assert.Equal(2000, result.ReducedRFI);
            Assert.Equal(179040m, decimal.Round(result.EquitySaving.Value, 2));
            Assert.Equal(89520m, decimal.Round(result.DebtSaving.Value, 2));
            // 500960 is exactly the sum of the six savings asserted above: 149200 + 80000 + 1200 +
            // 2000 + 179040 + 89520.
            Assert.Equal(500960m, decimal.Round(result.TotalCostSaving, 2));
            Assert.Equal(77333.33m, decimal.Round(result.AdditionalRevenueFromWeather.Value, 2));
            Assert.Equal(535796.77m, decimal.Round(result.AdditionalRevenueFromFewerSiteWorkingDays.Value, 2));
            Assert.Equal(46189.38m, decimal.Round(result.AdditionalRevenueFromReducingScaffoldingSetupTime.Value, 2));
            Assert.Equal(1320, pc.FactorySection.GetAnticipatedManhoursToPrefabricateJob(pc));
            // The expected cost of 13200 is the 1320 manhours times the FactoryCostPerManHour
            // input of 10.
            Assert.Equal(13200, pc.FactorySection.GetTotalFactoryDirectLaborCost(pc));
        }

        [Fact]
        public void Co2FiguresComeFromTheFieldInstallSchedule()
        {
            var pc = CalculationWithInputs();

            // The expected 14 equals the 2.8 field-install weeks times 5 working days a week, and
            // the 130 below equals 26 weeks times 5.
            Assert.Equal(14, pc.OtherSection.GetPanelizedScheduleDuration(pc));
            Assert.Equal(1.12, pc.OtherSection.GetMetricTonnesOfCO2Emissions_Panelized(pc));
            Assert.Equal(6, pc.OtherSection.GetPanleizedCO2Emissions(pc));
            Assert.Equal(130, pc.OtherSection.GetTotalWorkingDays(pc));
        }

        [Fact]
        public void MissingInputsLeaveTheSavingsEmpty()
        {
            // An empty calculation yields nulls for the derived times, but a total cost saving of
            // 0 rather than null.
            var result = new CalculationResultDto(ProjectCalculation.GetEmpty(BluePrints()), 100);

            Assert.Null(result.TimeSavedOnScaffoldingMob);
            Assert.Null(result.TimeRequiredForFieldInstall);
            Assert.Equal(0m, result.TotalCostSaving);
            var withoutFactory = CalculationWithInputs();
            // An empty FactorySectionInput replaces the factory figures while the other sections
            // keep their inputs.
            withoutFactory.FactorySection.Update(new FactorySectionInput(), ProjectCalculationActors.Factory);
            var partial = new CalculationResultDto(withoutFactory, 50);
            Assert.Null(partial.GeneralConditionSaving);
            // 83200 equals ScaffoldingSavings 80000 + ReducedBids 1200 + ReducedRFI 2000 from the
            // full case, so the general-condition, equity and debt savings are expected to drop
            // out.
            Assert.Equal(83200m, partial.TotalCostSaving);
            // 46189.38 matches the scaffolding-setup revenue from the full case, the only
            // accelerated revenue expected without factory inputs.
            Assert.Equal(46189.38m, decimal.Round(partial.TotalAcceleratedRevenue, 2));
        }
    }
}
