/*
 * String keys for the properties of a project calculation, grouped by section in nested static
 * classes. Each value is a section prefix, a dot and a property name, so the same short name in
 * two sections (FactoryState, DailyWorkingHours, CYPerDumpster, TotalWorkingDays, FactoryCrewSize)
 * still gives two different keys. SiteAndSubSection.Init passes these strings to Find to choose
 * the blueprint for each input property. Because the members are const, their values are copied
 * into calling assemblies at compile time, so changing one needs those assemblies rebuilt.
 */
namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public static class PropertyNames
    {
        /// <summary>
        /// Keys with the Factory. prefix, covering panel counts and output, working days and hours,
        /// crew and labor cost, a state rate, and waste with the dumpsters it needs.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Differs from SiteAndSub.FactoryState only by its prefix, so the two are separate
            /// keys.
            /// </summary>
            public const string FactoryState = "Factory.FactoryState";
            public const string AveragePanelSize = "Factory.AveragePanelSize";
            /// <summary>
            /// Shares its name with the FactorySection.GetExpectedNumberOfPanels method, which
            /// SiteAndSubSection uses to size the field install.
            /// </summary>
            public const string ExpectedNumberOfPanels = "Factory.ExpectedNumberOfPanels";
            public const string FactoryOutputPanelDay = "Factory.FactoryOutputPanelDay";
            public const string FactoryWorkingDaysRequired = "Factory.FactoryWorkingDaysRequired";
            public const string FactoryWorkingDaysPerWeek = "Factory.FactoryWorkingDaysPerWeek";
            public const string FactoryWorkingWeeks = "Factory.FactoryWorkingWeeks";
            /// <summary>
            /// Separate from GC.DailyWorkingHours: the same short name under another prefix.
            /// </summary>
            public const string DailyWorkingHours = "Factory.DailyWorkingHours";
            public const string StationsOnFactoryLine = "Factory.StationsOnFactoryLine";
            public const string FactoryCrewSize = "Factory.FactoryCrewSize";
            public const string AnticipatedManhoursToPrefabricateJob = "Factory.AnticipatedManhoursToPrefabricateJob";
            public const string FactoryCostPerManHour = "Factory.FactoryCostPerManHour";
            public const string TotalFactoryDirectLaborCost = "Factory.TotalFactoryDirectLaborCost";
            public const string StateFactoryWCRate = "Factory.StateFactoryWCRate";
            public const string FactoryWasteFactor = "Factory.FactoryWasteFactor";
            public const string FactoryWastePer1000SQFT = "Factory.FactoryWastePer1000SQFT";
            public const string TotalWasteAtFactory = "Factory.TotalWasteAtFactory";
            /// <summary>
            /// The site has its own dumpster size under SiteAndSub.CYPerDumpster.
            /// </summary>
            public const string CYPerDumpster = "Factory.CYPerDumpster";
            public const string TotalDumpstersRequiredAtFactory = "Factory.TotalDumpstersRequiredAtFactory";
        }

        /// <summary>
        /// Keys with the GC. prefix, covering project size and schedule, GC budgets, and bidding
        /// and RFI costs.
        /// </summary>
        public static class GC
        {
            /// <summary>
            /// SiteAndSubSection compares the GCSection member of this name with the exact string
            /// AZ to choose between its two scaffolding rates.
            /// </summary>
            public const string ProjectState = "GC.ProjectState";
            /// <summary>
            /// SiteAndSubSection multiplies the GCSection member of this name by the chosen
            /// scaffolding rate per square foot.
            /// </summary>
            public const string PanelizedExteriorSkin = "GC.PanelizedExteriorSkin";
            public const string TotalGSF = "GC.TotalGSF";
            public const string NumberOfUnitsOrKeys = "GC.NumberOfUnitsOrKeys";
            public const string TotalConstructionDurationMonths = "GC.TotalConstructionDurationMonths";
            public const string DailyWorkingHours = "GC.DailyWorkingHours";
            /// <summary>
            /// SiteAndSubSection divides install days by the GCSection member of this name and
            /// multiplies install weeks by it.
            /// </summary>
            public const string WorkingDaysOfWeek = "GC.WorkingDaysOfWeek";
            /// <summary>
            /// Weeks and months are separate keys; GCSection exposes the months figure through
            /// GetExteriorSkinInstallDurationInMonths, which GetWeatherDelaysAvoided multiplies by
            /// the monthly delay rate.
            /// </summary>
            public const string ExteriorSkinInstallDurationInWeeks = "GC.ExteriorSkinInstallDurationInWeeks";
            public const string ExteriorSkinInstallDurationInMonths = "GC.ExteriorSkinInstallDurationInMonths";
            public const string MonthlyGCBudget = "GC.MonthlyGCBudget";
            public const string WeeklyGCBudget = "GC.WeeklyGCBudget";
            public const string Trades = "GC.Trades";
            public const string BidsPerSub = "GC.BidsPerSub";
            public const string TotalRequiredBids = "GC.TotalRequiredBids";
            public const string CostPerHour = "GC.CostPerHour";
            public const string HoursPerBid = "GC.HoursPerBid";
            public const string CostPerBid = "GC.CostPerBid";
            public const string TotalCostReductionByReducingBids = "GC.TotalCostReductionByReducingBids";
            public const string RFIsPerSub = "GC.RFIsPerSub";
            public const string TotalContractedSubs = "GC.TotalContractedSubs";
            public const string CostPerFRI = "GC.CostPerFRI";
            public const string TotalRFICost = "GC.TotalRFICost";
        }

        /// <summary>
        /// Keys with the Owner. prefix, covering land and fee costs, budgets and budgets per GSF,
        /// revenue type and rates, and financing figures.
        /// </summary>
        public static class Owner
        {
            public const string LandCost = "Owner.LandCost";
            public const string AEFees = "Owner.AEFees";
            public const string ImpactFees = "Owner.ImpactFees";
            public const string OtherDevelopmentCosts = "Owner.OtherDevelopmentCosts";
            public const string TotalConstructionBudget = "Owner.TotalConstructionBudget";
            public const string TotalDevelopmentBudget = "Owner.TotalDevelopmentBudget";
            public const string ConstructionBudgetOverGSF = "Owner.ConstructionBudgetOverGSF";
            public const string DevelopmentBudgetOverGSF = "Owner.DevelopmentBudgetOverGSF";
            public const string ExteriorSkinBudget = "Owner.ExteriorSkinBudget";
            public const string RevenueType = "Owner.RevenueType";
            public const string AvgDailyRate = "Owner.AvgDailyRate";
            public const string OccupancyRate = "Owner.OccupancyRate";
            public const string RevenuePerDay = "Owner.RevenuePerDay";
            public const string MonthlyLeaseRate = "Owner.MonthlyLeaseRate";
            /// <summary>
            /// The constant name ends in For but its value ends in ForOther, so code that matches
            /// keys must use the value. OwnerSection.GetTotalMonthlyLeaseRevenuesFor supplies the
            /// monthly revenue that SiteAndSubSection turns into a daily figure.
            /// </summary>
            public const string TotalMonthlyLeaseRevenuesFor = "Owner.TotalMonthlyLeaseRevenuesForOther";
            public const string LoanToValue = "Owner.LoanToValue";
            public const string AnnualCostOfEquity = "Owner.AnnualCostOfEquity";
            public const string AnnualCostOfDebt = "Owner.AnnualCostOfDebt";
            
        }

        /// <summary>
        /// Keys for SiteAndSubSection. Their prefix is Site&amp;Sub rather than the class name, so
        /// keys built by hand from the class name do not match.
        /// </summary>
        public static class SiteAndSub
        {
            /// <summary>
            /// Differs only by its prefix from Factory.FactoryState.
            /// </summary>
            public const string FactoryState = "Site&Sub.FactoryState";
            /// <summary>
            /// Nine of this class's constants name inputs that SiteAndSubSection.Init looks up: two
            /// crew sizes, crane picks and crane hours, mobilization days, both scaffolding rates,
            /// scaffolding mobilization and the monthly weather delay. Others, such as
            /// TotalFieldInstallWeeks, TotalWorkingDays, WeatherDelaysAvoided,
            /// AdditionalRevenueGainedFromPrefabrication and TotalScaffoldingCostEstimate, match
            /// values the section computes in its Get methods.
            /// </summary>
            public const string TraditionalEstimatedCostPerSQFT = "Site&Sub.TraditionalEstimatedCostPerSQFT";
            public const string MaterialCostTotalJob = "Site&Sub.MaterialCostTotalJob";
            public const string CrewSizeForTraditionalInstall = "Site&Sub.CrewSizeForTraditionalInstall";
            public const string ManhoursTraditionalInstall = "Site&Sub.ManhoursTraditionalInstall";
            public const string CranePicksPerHour = "Site&Sub.CranePicksPerHour";
            public const string CraneHoursPerDay = "Site&Sub.CraneHoursPerDay";
            public const string FieldInstallAverage = "Site&Sub.FieldInstallAverage";
            public const string MobilizationAndDemobilizationDaysRequired = "Site&Sub.MobilizationAndDemobilizationDaysRequired";
            public const string CrewSizeToInstallPrefabricatedPanels = "Site&Sub.CrewSizeToInstallPrefabricatedPanels";
            /// <summary>
            /// GetTotalFieldInstallWeeks computes this as install days plus mobilization days,
            /// divided by working days per week.
            /// </summary>
            public const string TotalFieldInstallWeeks = "Site&Sub.TotalFieldInstallWeeks";
            public const string ManhoursToInstallPrefabricatedJob = "Site&Sub.ManhoursToInstallPrefabricatedJob";
            public const string TotalReductionOfOnsiteHours = "Site&Sub.TotalReductionOfOnsiteHours";
            public const string StateOnsiteLaborHourOverMH_Burdened = "Site&Sub.StateOnsiteLaborHourOverMH_Burdened";
            public const string StateOnsiteLaborHourOverMH_Base = "Site&Sub.StateOnsiteLaborHourOverMH_Base";
            public const string StateOnsiteLaborWCRate_Traditional = "Site&Sub.StateOnsiteLaborWCRate_Traditional";
            public const string StateOnsiteLaborWCRate_Prefab = "Site&Sub.StateOnsiteLaborWCRate_Prefab";
            public const string TraditionalOnsiteLaborCost = "Site&Sub.TraditionalOnsiteLaborCost";
            public const string PanelInstallLaborCost = "Site&Sub.PanelInstallLaborCost";
            public const string SiteLaborSavingsDuetoPrefabrication = "Site&Sub.SiteLaborSavingsDuetoPrefabrication";
            /// <summary>
            /// Only the AZ and CA rates exist, and SiteAndSubSection uses the CA rate for every
            /// state other than AZ.
            /// </summary>
            public const string ScaffoldingCostPerSQFT_AZ = "Site&Sub.ScaffoldingCostPerSQFT_AZ";
            public const string ScaffoldingCostPerSQFT_CA = "Site&Sub.ScaffoldingCostPerSQFT_CA";
            public const string ScaffoldingMobilization = "Site&Sub.ScaffoldingMobilization";
            public const string ScaffoldingDeMobilization = "Site&Sub.ScaffoldingDeMobilization";
            public const string TotalScaffoldingCostEstimate = "Site&Sub.TotalScaffoldingCostEstimate";
            public const string TrucksRequiredPer1000SQFTofExterior = "Site&Sub.TrucksRequiredPer1000SQFTofExterior";
            public const string TotalTrucksProject = "Site&Sub.TotalTrucksProject";
            public const string PanelsPerTruck = "Site&Sub.PanelsPerTruck";
            public const string TrucksPerJob = "Site&Sub.TrucksPerJob";
            /// <summary>
            /// Separate from Other.TotalWorkingDays; the section's GetTotalWorkingDays multiplies
            /// install weeks by working days per week.
            /// </summary>
            public const string TotalWorkingDays = "Site&Sub.TotalWorkingDays";
            public const string AveWeatherDelayPerMonth = "Site&Sub.AveWeatherDelayPerMonth";
            public const string ExpectedWeatherDelays_TraditionalMethod = "Site&Sub.ExpectedWeatherDelays_TraditionalMethod";
            public const string ExpectedRevenueLossFromWeatherDelay_Traditional = "Site&Sub.ExpectedRevenueLossFromWeatherDelay_Traditional";
            public const string ExpectedWeatherDelays_Prefabricated = "Site&Sub.ExpectedWeatherDelays_Prefabricated";
            public const string WeatherDelaysAvoided = "Site&Sub.WeatherDelaysAvoided";
            public const string ExpectedRevenueLossFromWeatherDelay_Prefab = "Site&Sub.ExpectedRevenueLossFromWeatherDelay_Prefab";
            public const string AdditionalRevenueGainedFromPrefabrication = "Site&Sub.AdditionalRevenueGainedFromPrefabrication";
            public const string SiteWasteFactor = "Site&Sub.SiteWasteFactor";
            public const string SiteWastePer1000SQFT = "Site&Sub.SiteWastePer1000SQFT";
            public const string TotalWasteAtSite = "Site&Sub.TotalWasteAtSite";
            /// <summary>
            /// Separate from Factory.CYPerDumpster.
            /// </summary>
            public const string CYPerDumpster = "Site&Sub.CYPerDumpster";
            public const string TotalDumpstersRequiredAtSite = "Site&Sub.TotalDumpstersRequiredAtSite";
            public const string CostPerDumpster = "Site&Sub.CostPerDumpster";
        }

        /// <summary>
        /// Keys with the Other. prefix, covering truck counts, haul distance and panel weight, crew
        /// sizes and commutes, and CO2 emissions for each construction method.
        /// </summary>
        public static class Other
        {
            public const string TotalTrucksRequiredDropshipMaterailsTraditional = "Other.TotalTrucksRequiredDropshipMaterailsTraditional";
            public const string TotalTrucksRequiredForPanelInstall = "Other.TotalTrucksRequiredForPanelInstall";
            public const string MilesFromFactoryToJobsite = "Other.MilesFromFactoryToJobsite";
            public const string WeightAveragePanel = "Other.WeightAveragePanel";
            /// <summary>
            /// The value uses Factory2Site while the constant is named FactoryToSite, so match on
            /// the value.
            /// </summary>
            public const string FactoryToSite = "Other.Factory2Site";
            public const string CO2GramsPerTonMile = "Other.CO2GramsPerTonMile";
            public const string MetricTonnesOfCO2Emissions_FactoryToJobSite = "Other.MetricTonnesOfCO2Emissions_FactoryToJobSite";
            public const string CrewSizeTraditional = "Other.CrewSizeTraditional";
            /// <summary>
            /// Separate from SiteAndSub.TotalWorkingDays.
            /// </summary>
            public const string TotalWorkingDays = "Other.TotalWorkingDays";
            public const string SiteWorkerCommute = "Other.SiteWorkerCommute";
            public const string GramsCO2PerMileSource1 = "Other.GramsCO2PerMileSource1";
            public const string MetricTonnesOfCO2Emissions_Traditional = "Other.MetricTonnesOfCO2Emissions_Traditional";
            public const string CrewSizeForPrefabricated_Install = "Other.CrewSizeForPrefabricated_Install";
            public const string PanelizedScheduleDuration = "Other.PanelizedScheduleDuration";
            public const string MetricTonnesOfCO2Emissions_Panelized = "Other.MetricTonnesOfCO2Emissions_Panelized";
            /// <summary>
            /// Separate from Factory.FactoryCrewSize.
            /// </summary>
            public const string FactoryCrewSize = "Other.FactoryCrewSize";
            public const string FactoryWorkingDaysForJob = "Other.FactoryWorkingDaysForJob";
            public const string MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory = "Other.MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory";
            public const string TraditionalCO2Emissions = "Other.TraditionalCO2Emissions";
            public const string PanleizedCO2Emissions = "Other.PanleizedCO2Emissions";
            
        }
    }
}
