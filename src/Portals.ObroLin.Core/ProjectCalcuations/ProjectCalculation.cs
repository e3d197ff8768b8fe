/*
 * Represents one project calculation as an aggregate root that owns its five input sections, the
 * three invited participants, the creator and the stored result. GetEmpty creates every section
 * and runs each section's Init over the same blueprint list, so section getters can rely on their
 * properties being built. The role checks compare a user with the creator and the invitations.
 * UpdateResultParameters is the only member of this class that sets the result-release flags and
 * the realization percentage.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using System.Collections.Generic;

namespace Portals.ObroLin.Core.ProjectCalcuations
{
    public class ProjectCalculation : Entity, IAggregateRoot
    {
        public string ProjectName { get; set; }
        public virtual OwnerSection OwnerSection { get; set; }
        public virtual GCSection GCSection { get; set; }
        public virtual FactorySection FactorySection { get; set; }
        public virtual SiteAndSubSection SiteAndSubSection { get; set; }
        public virtual OtherSection OtherSection { get; set; }
        public virtual User Creator { get; set; }

        public virtual ProjectCalculationOwner OwnerInfo { get; set; }
        public virtual ProjectCalculationGC GCInfo { get; set; }
        public virtual ProjectCalculationFactory FactoryInfo { get; set; }

        public virtual CalculationResult CalculationResult { get; set; }

        /// <summary>
        /// New calculations start as Draft; RealizationPercentage likewise starts at 100 until
        /// UpdateResultParameters replaces it.
        /// </summary>
        public ProjectCalculationStatus Status { get; set; } = ProjectCalculationStatus.Draft;

        public bool ReleaseResultsToOwner { get; private set; }
        public bool ReleaseResultsToGC { get; private set; }
        public bool ReleaseResultsToFactory { get; private set; }
        public decimal RealizationPercentage { get; private set; } = 100;

        /// <summary>
        /// The protected constructor leaves construction to GetEmpty inside this type and its
        /// subclasses.
        /// </summary>
        protected ProjectCalculation() { }

        public bool IsCreatorUser(User user)
        {
            // Unlike the other checks, this has no null guard, so a calculation without a Creator
            // throws here.
            return Creator.Equals(user);
        }

        public bool IsOwnerUser(User user)
        {
            // The == true comparison turns a missing invitation or an invitation without a linked
            // user into false.
            return OwnerInfo?.User?.Equals(user) == true;
        }

        public bool IsGCUser(User user)
        {
            return GCInfo?.User?.Equals(user) == true;
        }

        public bool IsFactoryUser(User user)
        {
            return FactoryInfo?.User?.Equals(user) == true;
        }

        /// <summary>
        /// Matches by Id rather than by Equals and adds each matching role, so one user can hold
        /// several roles, in the order Creator, Owner, GC, Factory, Admin. Admin comes only from
        /// the flag passed in, not from the calculation itself.
        /// </summary>
        public IEnumerable<ProjectCalculationActors> GetAllCurrentUserRoles(User currentUser, bool isCurrentUserAdmin)
        {
            var res = new List<ProjectCalculationActors>();
            if (Creator?.Id == currentUser.Id)
                res.Add(ProjectCalculationActors.Creator);

            if (OwnerInfo?.UserId == currentUser.Id)
                res.Add(ProjectCalculationActors.Owner);

            if (GCInfo?.UserId == currentUser.Id)
                res.Add(ProjectCalculationActors.GC);

            if (FactoryInfo?.UserId == currentUser.Id)
                res.Add(ProjectCalculationActors.Factory);

            if (isCurrentUserAdmin)
                res.Add(ProjectCalculationActors.Admin);

            return res;
        }

        public void UpdateResultParameters(ResultParameters resultParameters)
        {
            ReleaseResultsToOwner = resultParameters.ReleaseResultsToOwner;
            ReleaseResultsToGC = resultParameters.ReleaseResultsToGC;
            ReleaseResultsToFactory = resultParameters.ReleaseResultsToFactory;
            RealizationPercentage = resultParameters.RealizationPercentage;
        }

        /// <summary>
        /// Builds a calculation with blank Owner, GC and Factory invitations and with every section
        /// created and initialized from the same blueprints. The result is built from zero values.
        /// </summary>
        public static ProjectCalculation GetEmpty(IEnumerable<PropertyBluePrint> propertyBluePrints)
        {
            var pc = new ProjectCalculation
            {
                OwnerInfo = new ProjectCalculationOwner(),
                GCInfo = new ProjectCalculationGC(),
                FactoryInfo = new ProjectCalculationFactory(),
                GCSection = new GCSection()
            };
            pc.GCSection.Init(propertyBluePrints);

            pc.OwnerSection = new OwnerSection();
            pc.OwnerSection.Init(propertyBluePrints);

            pc.FactorySection = new FactorySection();
            pc.FactorySection.Init(propertyBluePrints);

            pc.SiteAndSubSection = new SiteAndSubSection();
            pc.SiteAndSubSection.Init(propertyBluePrints);

            pc.OtherSection = new OtherSection();
            pc.OtherSection.Init(propertyBluePrints);

            pc.CalculationResult = new CalculationResult(0.00M, 0, 0);
            return pc;
        }
    }

    /// <summary>
    /// Carries the values that UpdateResultParameters copies onto the calculation, all four at
    /// once.
    /// </summary>
    public class ResultParameters
    {
        public bool ReleaseResultsToOwner { get; set; }
        public bool ReleaseResultsToGC { get; set; }
        public bool ReleaseResultsToFactory { get; set; }
        public decimal RealizationPercentage { get; set; }
    }
}
