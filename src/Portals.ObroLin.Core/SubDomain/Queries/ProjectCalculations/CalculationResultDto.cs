/*
 * Derives time and money savings for a project calculation from its site, GC, factory and owner
 * sections, scaled by a realization percentage. Every property is recomputed from the wrapped
 * ProjectCalculation on each read, and nothing is cached. The week savings add up to
 * ThreeTimeSavings; scaled by RealizationPercentage, that becomes TotalAnticipatedTimeSavings,
 * which drives the general-condition, equity and debt savings. Several properties catch any
 * exception and return null, and the two totals count a null part as zero.
 */
using System;
using System.Linq;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Products;

namespace Portals.ObroLin.Core.SubDomain.Queries.ProjectCalculations
{
    
    public class CalculationResultDto
    {
        /// <summary>
        /// Set once by the constructor; the four section properties below read through it on each
        /// access.
        /// </summary>
        private ProjectCalculation ProjectCalculation { get; }
        private SiteAndSubSection SiteAndSub => ProjectCalculation.SiteAndSubSection;
        private GCSection GC => ProjectCalculation.GCSection;
        private FactorySection Factory => ProjectCalculation.FactorySection;
        private OwnerSection Owner => ProjectCalculation.OwnerSection;
        
        // Time Savings as # weeks saved for each type of time
        public decimal? TimeSavedOnScaffoldingMob
        {
            get
            {
                try
                {
                    // Mobilization days divided by working days per week gives weeks saved, e.g.
                    // 10 / 5 = 2. Any exception, such as one from reading an absent value or from
                    // the division, yields null.
                    return (decimal)(SiteAndSub.ScaffoldingMobilization.Value / GC.WorkingDaysOfWeek.Value);
                }
                catch
                {
                    return null;
                }
            }
        }
        public decimal? TimeSavedOnWeatherDelays
        {
            get
            {
                try
                {
                    // Weather delay days avoided, converted to weeks in the same way, e.g. 3 days
                    // at 5 working days per week = 0.6.
                    return (decimal)SiteAndSub.GetWeatherDelaysAvoided(ProjectCalculation).Value / (decimal)GC.WorkingDaysOfWeek.Value;
                }
                catch
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// These three properties have no catch, so an exception from the section methods, or from
        /// reading an absent install duration, reaches the caller.
        /// </summary>
        public decimal? TimeRequiredForTradInstall => (decimal)GC.ExteriorSkinInstallDurationInWeeks.Value;
        public decimal? TimeRequiredForFactoryProduction => Factory.GetFactoryWorkingWeeks(ProjectCalculation);
        public decimal? TimeRequiredForFieldInstall => (decimal?)SiteAndSub.GetTotalFieldInstallWeeks(ProjectCalculation);
        public decimal? TimeSavedOnProjectInstall
        {
            get
            {
                try
                {
                    // Takes the smaller of the two savings against traditional install, so the
                    // slower of factory production and field install sets the result: trad 20,
                    // factory 12, field 15 gives min(8, 5) = 5. Exceptions from all three
                    // properties are caught here.
                    return Math.Min(TimeRequiredForTradInstall.Value - TimeRequiredForFactoryProduction.Value, TimeRequiredForTradInstall.Value - TimeRequiredForFieldInstall.Value);
                }
                catch
                {
                    return null;
                }
            }
        }
        
        
        // Cost Savings
        
        /// <summary>
        /// Time-Saving based savings
        /// </summary>
        public decimal? ThreeTimeSavings
        {
            get
            {
                // Nullable addition: if any term is null the sum is null, e.g. 5 + 2 + 0.6 = 7.6
                // weeks.
                return TimeSavedOnProjectInstall + TimeSavedOnScaffoldingMob + TimeSavedOnWeatherDelays;
            }
        }
        
        
        /// <summary>
        /// The percentage becomes a fraction, so 7.6 weeks at 80 gives 6.08 weeks.
        /// </summary>
        public decimal? TotalAnticipatedTimeSavings => ThreeTimeSavings * (RealizationPercentage / 100);

        /// <summary>
        /// Weeks saved times the weekly GC budget, truncated toward zero by the int? cast, e.g.
        /// 6.08 × 10,000 = 60,800.
        /// </summary>
        public int? GeneralConditionSaving => (int?)(TotalAnticipatedTimeSavings * (decimal)GC.GetWeeklyGCBudget());

        public decimal? AdditionalRevenueFromWeather
        {
            get
            {
                try
                {
                    var result = SiteAndSub.GetAdditionalRevenueGainedFromPrefabrication(ProjectCalculation);
                    // Scales the prefabrication revenue by the realization fraction, e.g. 50,000
                    // at 80 gives 40,000; a null input stays null.
                    result = result * (RealizationPercentage / 100);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }

        public decimal? AdditionalRevenueFromFewerSiteWorkingDays
        {
            get
            {
                try
                {
                    // Dividing monthly lease revenue by 4.33 gives a weekly figure, e.g. 43,300 /
                    // 4.33 = 10,000; times 5 weeks of install saving at 80 gives 40,000.
                    var avgWeeklyRevenue = Owner.GetTotalMonthlyLeaseRevenuesFor(ProjectCalculation) / 4.33m;
                    var result = avgWeeklyRevenue * TimeSavedOnProjectInstall;
                    var realizationPercentage = RealizationPercentage / 100;
                    result = result * realizationPercentage;
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }

        public decimal? AdditionalRevenueFromReducingScaffoldingSetupTime
        {
            get
            {
                try
                {
                    var avgWeeklyRevenue = Owner.GetTotalMonthlyLeaseRevenuesFor(ProjectCalculation) / 4.33m;
                    // Uses the same weekly revenue, applied to the scaffolding weeks saved: 10,000
                    // × 2 × 0.8 = 16,000.
                    var additionalRevenuePerWeek = avgWeeklyRevenue * TimeSavedOnScaffoldingMob;
                    var result = additionalRevenuePerWeek * (RealizationPercentage / 100);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }


        public decimal? ScaffoldingSavings
        {
            get
            {
                // This value and the two below are passed straight through with no catch, so their
                // exceptions reach TotalCostSaving's callers.
                return (decimal?)SiteAndSub.GetTotalScaffoldingCostEstimate(ProjectCalculation);
            }
        }

        public decimal? ReducedBids
        {
            get
            {
                return (decimal?)GC.GetTotalCostReductionByReducingBids();
            }
        }

        public int? ReducedRFI
        {
            get
            {
                return GC.GetTotalRFICost();
            }
        }

        public decimal? EquitySaving
        {
            get
            {
                try
                {
                    // The budget share outside LoanToValue times the weekly cost of equity:
                    // 10,000,000 at 60 gives 4,000,000, and 10% / 52 gives about 7,692 per week.
                    var debtAmount = Owner.GetTotalDevelopmentBudget() * ((decimal) 1 - (decimal) Owner.LoanToValue.Value / 100);
                    var annualRatePerWeek = (decimal) Owner.AnnualCostOfEquity.Value / 100 / 52;
                    var result = debtAmount * annualRatePerWeek;
                    // TotalAnticipatedTimeSavings already includes the realization percentage, so
                    // it is not applied again; 7,692 × 6.08 ≈ 46,769.
                    result = result * TotalAnticipatedTimeSavings;
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }

        public decimal? DebtSaving
        {
            get
            {
                try
                {
                    // The LoanToValue share of the budget carries the cost of debt: 10,000,000 ×
                    // 60 / 100 = 6,000,000, and at 6% a year that is about 6,923 per week.
                    var debtAmount = Owner.GetTotalDevelopmentBudget() * (decimal) Owner.LoanToValue.Value / 100;
                    var annualRatePerWeek = (decimal) Owner.AnnualCostOfDebt.Value / 100 / 52;
                    var interestForTime = debtAmount * annualRatePerWeek;
                    // A null product, which comes from absent time savings, becomes an exception
                    // that the catch maps to null.
                    var result = interestForTime * TotalAnticipatedTimeSavings ?? throw new NullReferenceException();
                    return result;
                }
                catch
                {
                    return null;
                }
            }
        }

        // Totals
        public decimal TotalCostSaving => (GeneralConditionSaving ?? 0) + (ScaffoldingSavings ?? 0) + (ReducedBids ?? 0) + (ReducedRFI ?? 0) + (EquitySaving ?? 0) + (DebtSaving ?? 0);
        /// <summary>
        /// Like TotalCostSaving, this counts null parts as zero, so a number is always returned,
        /// e.g. 40,000 + 16,000 + 0 = 56,000.
        /// </summary>
        public decimal TotalAcceleratedRevenue => (AdditionalRevenueFromFewerSiteWorkingDays ?? 0) + (AdditionalRevenueFromReducingScaffoldingSetupTime ?? 0) + (AdditionalRevenueFromWeather ?? 0);
        /// <summary>
        /// Fixed at construction; every use divides it by 100 to get a fraction.
        /// </summary>
        public decimal RealizationPercentage { get; private set; }

        public CalculationResultDto(ProjectCalculation projectCalculation, decimal realizationPercentage)
        {
            ProjectCalculation = projectCalculation;
            RealizationPercentage = realizationPercentage;
        }
    }
}
