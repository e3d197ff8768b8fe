/*
 * Holds a factory's production inputs as Property values and derives panel count, schedule, labour
 * and waste figures from them and from the GC section of a ProjectCalculation. The getters chain:
 * expected panels feed working days, which feed working weeks and man-hours, which feed direct
 * labour cost; factory waste feeds the dumpster count. Every getter catches any exception and
 * returns null, as those with a divisor also do when it is zero, so a null early in the chain
 * carries through. Init seeds the properties from blueprints; Update then replaces them with input
 * values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class FactorySection : BaseSection
    {
        /// <summary>
        /// Copied straight from the input in Update, without the updatedBy argument the Property
        /// fields receive.
        /// </summary>
        public SectionOwnership Ownership { get; set; }
        public virtual Property<string> FactoryState {get; private set; }
        public virtual Property<int> AveragePanelSize {get; private set; }
        public virtual Property<double> FactoryOutputPanelDay {get; private set; }
        public virtual Property<int> FactoryWorkingDaysPerWeek {get; private set; }
        public virtual Property<int> DailyWorkingHours {get; private set; }
        public virtual Property<int> StationsOnFactoryLine {get; private set; }
        public virtual Property<int?> FactoryCrewSize {get; private set; }
        public virtual Property<double> FactoryCostPerManHour {get; private set; }
        public virtual Property<double> StateFactoryWCRate {get; private set; }
        public virtual Property<double> FactoryWasteFactor {get; private set; }
        public virtual Property<double> FactoryWastePer1000SQFT {get; private set; }
        public virtual Property<double> CYPerDumpster {get; private set; }

        /// <summary>
        /// Ceiling of skin area / average panel size, with 1.0 * forcing floating-point division:
        /// 10,000 / 120 = 83.33 gives 84. A null skin area throws on .Value and the catch returns
        /// null.
        /// </summary>
        public int? GetExpectedNumberOfPanels(ProjectCalculation pc)
        {
            try {
                if(AveragePanelSize.Value == 0) 
                    return default;
                else
                {
                    return (int)Math.Ceiling(1.0 * pc.GCSection.PanelizedExteriorSkin.Value.Value / AveragePanelSize.Value);
                }
            }
            catch {
                return default;
            }
        }

        //=CEILING(Input_Overview!$C88/F11+Input_Overview!D77/F11,1)
        public int? GetFactoryWorkingDaysRequired(ProjectCalculation pc)
        {
            // Ceiling of panels / daily output + stations / daily output: 84 panels, 12 a day and
            // 6 stations give 7 + 0.5 = 7.5, so 8. A null panel count throws on .Value and becomes
            // null.
            try {
                if(FactoryOutputPanelDay.Value == 0) 
                    return default;
                else
                    return (int)Math.Ceiling( (1.0 * GetExpectedNumberOfPanels(pc).Value / FactoryOutputPanelDay.Value) + (1.0*StationsOnFactoryLine.Value / FactoryOutputPanelDay.Value) );
            }
            catch {
                return default;
            }
        }

        /// <summary>
        /// Unrounded decimal quotient, e.g. 8 / 5 = 1.6; casting a null day count to decimal
        /// throws, so the catch returns null.
        /// </summary>
        public decimal? GetFactoryWorkingWeeks(ProjectCalculation pc)
        {
            try {
                if(FactoryWorkingDaysPerWeek.Value == 0) 
                    return default;
                else
                {
                    return (decimal)GetFactoryWorkingDaysRequired(pc) / FactoryWorkingDaysPerWeek.Value;
                }
            }
            catch {
                return default;
            }
        }

        public int? GetAnticipatedManhoursToPrefabricateJob(ProjectCalculation pc)
        {
            // E.g. 8 days × 10 hours × crew of 6 = 480; the nullable operands are lifted, so a
            // null day count or crew size yields null without any exception.
            try
            {
                return GetFactoryWorkingDaysRequired(pc) * DailyWorkingHours.Value * FactoryCrewSize.Value;
            }
            catch{
                return default;
            }
        }

        public int? GetTotalFactoryDirectLaborCost(ProjectCalculation pc)
        {
            try {
                // Man-hours × hourly cost, truncated by the int cast: 480 × 45.5 = 21,840. A null
                // man-hour count throws on .Value and the catch returns null.
                return (int)(GetAnticipatedManhoursToPrefabricateJob(pc).Value * FactoryCostPerManHour.Value);
            }
            catch {
                return default;
            }
        }

        public double? GetTotalWasteAtFactory(ProjectCalculation pc)
        {
            try {
                // Waste = (skin area / 1000) × waste per 1,000 sq ft. The skin area is an int, so
                // the division truncates first: 10,500 becomes 10, and 10 × 2.5 = 25. A zero waste
                // rate or a null skin area gives null.
                if(FactoryWastePer1000SQFT.Value == 0) 
                    return default;
                else
                    return (pc.GCSection.PanelizedExteriorSkin.Value.Value/1000)*FactoryWastePer1000SQFT.Value;
            }
            catch {
                return default;
            }
        }

        public double? GetTotalDumpstersRequiredAtFactory(ProjectCalculation pc)
        {
            try {
                if(CYPerDumpster.Value == 0) 
                    return default;
                else
                {
                    // Lifted double? division, so null waste passes through as null; the count is
                    // not rounded, e.g. 25 / 20 = 1.25.
                    return GetTotalWasteAtFactory(pc) / CYPerDumpster.Value;
                }
            }
            catch {
                return default;
            }
        }

        /// <summary>
        /// Seeds each property from the blueprint under its "Factory." key and sets ownership to
        /// ActorFilledByActor; crew size is parsed as int, then made nullable.
        /// </summary>
        public void Init(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {
            this.Ownership = SectionOwnership.ActorFilledByActor;
            this.FactoryState = GetStringProperty(propertyBluePrints.Find("Factory.FactoryState"));
            this.AveragePanelSize = GetIntProperty(propertyBluePrints.Find("Factory.AveragePanelSize"));
            this.FactoryOutputPanelDay = GetDoubleProperty(propertyBluePrints.Find("Factory.FactoryOutputPanelDay"));
            this.FactoryWorkingDaysPerWeek = GetIntProperty(propertyBluePrints.Find("Factory.FactoryWorkingDaysPerWeek"));
            this.DailyWorkingHours = GetIntProperty(propertyBluePrints.Find("Factory.DailyWorkingHours"));
            this.StationsOnFactoryLine = GetIntProperty(propertyBluePrints.Find("Factory.StationsOnFactoryLine"));
            this.FactoryCrewSize = GetIntProperty(propertyBluePrints.Find("Factory.FactoryCrewSize")).Nullable();
            this.FactoryCostPerManHour = GetDoubleProperty(propertyBluePrints.Find("Factory.FactoryCostPerManHour"));
            this.StateFactoryWCRate = GetDoubleProperty(propertyBluePrints.Find("Factory.StateFactoryWCRate"));
            this.FactoryWasteFactor = GetDoubleProperty(propertyBluePrints.Find("Factory.FactoryWasteFactor"));
            this.FactoryWastePer1000SQFT = GetDoubleProperty(propertyBluePrints.Find("Factory.FactoryWastePer1000SQFT"));
            this.CYPerDumpster = GetDoubleProperty(propertyBluePrints.Find("Factory.CYPerDumpster"));
        }

        /// <summary>
        /// Replaces each property with what its Update call returns for the input value and
        /// updatedBy; Ownership is overwritten without an actor.
        /// </summary>
        public void Update(FactorySectionInput input, ProjectCalculationActors updatedBy)
        {
            this.Ownership = input.Ownership;
            this.FactoryState = this.FactoryState.Update(input.FactoryState, updatedBy);
            this.AveragePanelSize = this.AveragePanelSize.Update(input.AveragePanelSize, updatedBy);
            this.FactoryOutputPanelDay = this.FactoryOutputPanelDay.Update(input.FactoryOutputPanelDay, updatedBy);
            this.FactoryWorkingDaysPerWeek = this.FactoryWorkingDaysPerWeek.Update(input.FactoryWorkingDaysPerWeek, updatedBy);
            this.DailyWorkingHours = this.DailyWorkingHours.Update(input.DailyWorkingHours, updatedBy);
            this.StationsOnFactoryLine = this.StationsOnFactoryLine.Update(input.StationsOnFactoryLine, updatedBy);
            this.FactoryCrewSize = this.FactoryCrewSize.Update(input.FactoryCrewSize, updatedBy);
            this.FactoryCostPerManHour = this.FactoryCostPerManHour.Update(input.FactoryCostPerManHour, updatedBy);
            this.StateFactoryWCRate = this.StateFactoryWCRate.Update(input.StateFactoryWCRate, updatedBy);
            this.FactoryWasteFactor = this.FactoryWasteFactor.Update(input.FactoryWasteFactor, updatedBy);
            this.FactoryWastePer1000SQFT = this.FactoryWastePer1000SQFT.Update(input.FactoryWastePer1000SQFT, updatedBy);
            this.CYPerDumpster = this.CYPerDumpster.Update(input.CYPerDumpster, updatedBy);
        }
    }

}
