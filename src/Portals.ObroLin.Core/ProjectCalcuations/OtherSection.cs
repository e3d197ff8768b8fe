/*
 * Holds the project's transport and CO2 inputs as blueprint-backed properties and derives
 * panelized emission figures from them and from other sections of the same ProjectCalculation.
 * Init must run before any getter or Update, since every property is null until it is built from
 * the blueprint list; Update then replaces each one from an OtherSectionInput. The getters reach
 * SiteAndSubSection and FactorySection through the ProjectCalculation passed in. Each getter wraps
 * its work in a try block, so a missing section, property or value comes back as null rather than
 * an exception.
 */
using System;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class OtherSection : BaseSection
    {
        #region properties

        public virtual Property<int> TotalTrucksRequiredDropshipMaterailsTraditional { get; private set; }
        public virtual Property<int> TotalTrucksRequiredForPanelInstall { get; private set; }
        public virtual Property<double> WeightAveragePanel { get; private set; }
        /// <summary>
        /// Loaded from the blueprint key Other.Factory2Site, not a key built from this property's
        /// name, so the string in Init has to keep matching that blueprint.
        /// </summary>
        public virtual Property<int> FactoryToSite { get; private set; }
        public virtual Property<int> CO2GramsPerTonMile { get; private set; }
        public virtual Property<int> MetricTonnesOfCO2Emissions_FactoryToJobSite { get; private set; }
        public virtual Property<int> SiteWorkerCommute { get; private set; }
        public virtual Property<int> GramsCO2PerMileSource1 { get; private set; }
        public virtual Property<int> MetricTonnesOfCO2Emissions_Traditional { get; private set; }
        public virtual Property<int> MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory { get; private set; }
        public virtual Property<int> TraditionalCO2Emissions { get; private set; }
        public virtual Property<int> MilesFromFactoryToJobsite { get; private set; }
        #endregion



        #region Computed Properties

        /// <summary>
        /// Reads the crew size straight from SiteAndSubSection; a null section or property throws
        /// inside the try, and the catch turns that into null, since default for int? is null.
        /// </summary>
        public int? GetCrewSizeTraditional(ProjectCalculation pc)
        {
            try
            {
                return pc.SiteAndSubSection.CrewSizeForTraditionalInstall.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }



        /// <summary>
        /// Passes the same ProjectCalculation back to SiteAndSubSection so that section can reach
        /// the rest of the project; anything it throws ends up as null here.
        /// </summary>
        public int? GetTotalWorkingDays(ProjectCalculation pc)
        {

            try
            {
                return pc.SiteAndSubSection.GetTotalWorkingDays(pc);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public int? GetCrewSizeForPrefabricated_Install(ProjectCalculation pc)
        {
            try
            {
                return pc.SiteAndSubSection.CrewSizeToInstallPrefabricatedPanels.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Converts the field install length from weeks to working days at five days per week,
        /// rounded to a whole number of days.
        /// </summary>
        public double? GetPanelizedScheduleDuration(ProjectCalculation pc)
        {
            try
            {
                var weekCount = pc.SiteAndSubSection.GetTotalFieldInstallWeeks(pc);
                // If the week count is null, reading Value throws and the method returns null.
                // Math.Round rounds halves to the even number, so 3.3 weeks gives 16.5 and becomes
                // 16, while 3.5 weeks gives 17.5 and becomes 18.
                weekCount = Math.Round(weekCount.Value * 5);

                return weekCount;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Metric Ton of CO2 Emissions
        /// (Construction Worker Commute for Panel Install in Miles * Worker Vehicle Grams CO2 per mile) / 1M
        /// </summary>
        public double? GetMetricTonnesOfCO2Emissions_Panelized(ProjectCalculation pc)
        {
            try
            {
                // Nullable arithmetic carries a null duration or crew size through to a null
                // result without throwing. The duration is a double, so the division by one
                // million is not integer division: 16 days × 4 workers × 400 g/mile × 30 miles =
                // 768,000 g, which gives 0.768 tonnes.
                return GetPanelizedScheduleDuration(pc) * GetCrewSizeForPrefabricated_Install(pc) * GramsCO2PerMileSource1.Value * SiteWorkerCommute.Value / 1000000;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Same pattern as the SiteAndSubSection readers, but for FactorySection; a missing section
        /// or null property gives null.
        /// </summary>
        public int? GetFactoryCrewSize(ProjectCalculation pc)
        {
            try
            {
                return pc.FactorySection.FactoryCrewSize.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }

        public int? GetFactoryWorkingDaysForJob(ProjectCalculation pc)
        {
            try
            {
                return pc.FactorySection.GetFactoryWorkingDaysRequired(pc);
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Adds the worker-to-factory tonnes, the site commute tonnes from
        /// GetMetricTonnesOfCO2Emissions_Panelized and the factory-to-jobsite tonnes. A null
        /// commute figure makes the whole sum null.
        /// </summary>
        public int? GetPanleizedCO2Emissions(ProjectCalculation pc)
        {
            try
            {
                // The cast to int? truncates toward zero before adding, so 12 + 0.768 + 5 gives
                // 17, not 17.768.
                return MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory.Value + (int?)GetMetricTonnesOfCO2Emissions_Panelized(pc) + MetricTonnesOfCO2Emissions_FactoryToJobSite.Value;
            }
            catch (Exception)
            {
                return default;
            }
        }



        #endregion


        /// <summary>
        /// Builds each property from the blueprint found under "Other." plus a key name, using the
        /// int or double factory of BaseSection to match the property type. This has to run before
        /// Update, which calls Update on these same properties.
        /// </summary>
        public void Init(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {

            TotalTrucksRequiredDropshipMaterailsTraditional = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".TotalTrucksRequiredDropshipMaterailsTraditional"));

            TotalTrucksRequiredForPanelInstall = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".TotalTrucksRequiredForPanelInstall"));
            WeightAveragePanel = GetDoubleProperty(propertyBluePrints.Find(nameof(Section.Other) + ".WeightAveragePanel"));
            FactoryToSite = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".Factory2Site"));
            CO2GramsPerTonMile = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".CO2GramsPerTonMile"));
            MetricTonnesOfCO2Emissions_FactoryToJobSite = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".MetricTonnesOfCO2Emissions_FactoryToJobSite"));
            SiteWorkerCommute = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".SiteWorkerCommute"));
            GramsCO2PerMileSource1 = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".GramsCO2PerMileSource1"));
            MetricTonnesOfCO2Emissions_Traditional = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".MetricTonnesOfCO2Emissions_Traditional"));
            MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory"));
            TraditionalCO2Emissions = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".TraditionalCO2Emissions"));
            MilesFromFactoryToJobsite = GetIntProperty(propertyBluePrints.Find(nameof(Section.Other) + ".MilesFromFactoryToJobsite"));

        }

        /// <summary>
        /// Each property is replaced by what its own Update call returns for the input value and
        /// updatedBy. Keeping the assignment matters because the returned Property is what the
        /// section holds afterwards. FactoryToSite takes input.FactoryToSite even though its
        /// blueprint key is Factory2Site.
        /// </summary>
        public void Update(OtherSectionInput input, ProjectCalculationActors updatedBy)
        {
            TotalTrucksRequiredDropshipMaterailsTraditional = TotalTrucksRequiredDropshipMaterailsTraditional.Update(input.TotalTrucksRequiredDropshipMaterailsTraditional, updatedBy);
            TotalTrucksRequiredForPanelInstall = TotalTrucksRequiredForPanelInstall.Update(input.TotalTrucksRequiredForPanelInstall, updatedBy);
            WeightAveragePanel = WeightAveragePanel.Update(input.WeightAveragePanel, updatedBy);
            FactoryToSite = FactoryToSite.Update(input.FactoryToSite, updatedBy);
            CO2GramsPerTonMile = CO2GramsPerTonMile.Update(input.CO2GramsPerTonMile, updatedBy);
            MetricTonnesOfCO2Emissions_FactoryToJobSite = MetricTonnesOfCO2Emissions_FactoryToJobSite.Update(input.MetricTonnesOfCO2Emissions_FactoryToJobSite, updatedBy);
            SiteWorkerCommute = SiteWorkerCommute.Update(input.SiteWorkerCommute, updatedBy);
            GramsCO2PerMileSource1 = GramsCO2PerMileSource1.Update(input.GramsCO2PerMileSource1, updatedBy);
            MetricTonnesOfCO2Emissions_Traditional = MetricTonnesOfCO2Emissions_Traditional.Update(input.MetricTonnesOfCO2Emissions_Traditional, updatedBy);
            MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory = MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory.Update(input.MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory, updatedBy);
            TraditionalCO2Emissions = TraditionalCO2Emissions.Update(input.TraditionalCO2Emissions, updatedBy);
            MilesFromFactoryToJobsite = MilesFromFactoryToJobsite.Update(input.MilesFromFactoryToJobsite, updatedBy);
        }
    }

    /// <summary>
    /// Carries one value per OtherSection property into Update. Every field is non-nullable, so an
    /// omitted value reaches Update as 0 rather than null.
    /// </summary>
    public class OtherSectionInput
    {
        public int TotalTrucksRequiredDropshipMaterailsTraditional { get; set; }
        public int TotalTrucksRequiredForPanelInstall { get; set; }
        public double WeightAveragePanel { get; set; }
        public int FactoryToSite { get; set; }
        public int CO2GramsPerTonMile { get; set; }
        public int MetricTonnesOfCO2Emissions_FactoryToJobSite { get; set; }
        public int SiteWorkerCommute { get; set; }
        public int GramsCO2PerMileSource1 { get; set; }
        public int MetricTonnesOfCO2Emissions_Traditional { get; set; }
        public int MetricTonnesOfCO2EmissionsWorker_toPanelized_toFactory { get; set; }
        public int TraditionalCO2Emissions { get; set; }
        public int MilesFromFactoryToJobsite { get; set; }
    }
}
