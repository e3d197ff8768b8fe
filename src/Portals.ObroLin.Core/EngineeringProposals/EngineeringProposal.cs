/*
 * Models an engineering proposal for a project: contact details or a linked user, a state, panel
 * specifications, drawings, quote dates, a fee and a status. Public creation goes through
 * ForNewUser or ForExistingUser. Both run the private constructor, which assigns every scalar and
 * then fills the specification and drawing collections. Internal methods move Status between
 * Active, Quoted and Pending, and SetUser attaches a user later. EngineeringProposalSnapshot
 * copies a proposal's current values and turns its users into UserLog records.
 */
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Domain.ValueObjects;
using Portals.ObroLin.SharedKernel.Extensions;
using Portals.ObroLin.SharedKernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Portals.ObroLin.Core.EngineeringProposals
{
    public class EngineeringProposal : Entity, IAggregateRoot, IUserInvitation
    {
      
        #region Properties

        /// <summary>
        /// Backing field for AcceptedOnce. Only AcceptProposal writes it, and always with true, so
        /// once set it stays set.
        /// </summary>
        private bool _acceptedOnce;

        public string FirstName { get;  private set; }
        public string LastName { get;  private set; }
        public string Email { get; private set; }
        public string CompanyName { get;  private set; }
        public string ProjectName { get;  private set; }
        public string Notes { get;  private set; }
        public string Phone { get;  private set; }
        public EngineeringProposalStatus Status { get; private set; } = EngineeringProposalStatus.Pending;
        /// <summary>
        /// Filled only by ForNewUser through GenerateToken; proposals made with ForExistingUser
        /// keep a null Token.
        /// </summary>
        public string Token { get; private set; }
       
        public DateTime DateQuoteSubmitted { get; private set; }
        public DateTime? DesignStartDate { get; private set; }
        public DateTime? FabricationStartDate { get; private set; }
        public virtual TelroriaFile QuoteFile { get; set; }
        public decimal EngineeringFee { get; set; }

       
        /// <summary>
        /// UpdateMangementRelatedInfo changes only this id; no method here assigns the
        /// EngineeringManager navigation property below.
        /// </summary>
        public Guid? EngineeringManagerId { get; private set; }

       
        public virtual User EngineeringManager { get; private set; }
        public virtual User User { get; private set; }
        public virtual State State { get; private set; }

        public virtual ICollection<PanelSpecification> PanelSpecifications { get; private set; } = new HashSet<PanelSpecification>();
        public virtual ICollection<TelroriaFile> Drawings { get; private set; } = new HashSet<TelroriaFile>();

        /// <summary>
        /// Sums GrossSquareFeet across all specifications, giving 0 when there are none.
        /// </summary>
        public decimal TotalPanelArea => PanelSpecifications.Sum(ps => ps.GrossSquareFeet);
        /// <summary>
        /// Divides the fee by the total area. For example, a fee of 5000 over specs of 1500 and
        /// 1000 sq ft gives 2. When the area is 0 it returns 1 instead of dividing, which avoids a
        /// DivideByZeroException.
        /// </summary>
        public decimal FeePerSqFt => TotalPanelArea > 0 ? EngineeringFee / TotalPanelArea : 1;
        
        public bool Finish_1 => new Random().Next(1, 10) % 2 == 0;
        public bool Finish_2 => new Random().Next(1, 10) % 2 == 0;
        public bool Finish_3 => new Random().Next(1, 10) % 2 == 0;
        public bool Finish_4 => new Random().Next(1, 10) % 2 == 0;
        public bool Finish_5 => new Random().Next(1, 10) % 2 == 0;
        public decimal? TypicalWidth => null;
        public decimal? TypicalHeight => 9;

        #endregion

        #region Constructors

        protected EngineeringProposal() { }

        /// <summary>
        /// Scalars are assigned first. Then UpdateSpecifications runs against the still-empty
        /// PanelSpecifications set, and UpdateDrawings replaces Drawings.
        /// </summary>
        private EngineeringProposal(string firstName, string lastName, string email, string companyName, string projectName, string notes, string phone, State state, User user, IEnumerable<PanelSpecification> panelSpecifications, DateTime dateQuoteSubmitted, DateTime? designStartDate, DateTime? fabricationStartDate, TelroriaFile quoteFile, decimal engineeringFee, IEnumerable<TelroriaFile> drawings, Guid? engineeringManagerId)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            CompanyName = companyName;
            ProjectName = projectName;
            Notes = notes;
            Phone = phone;
            State = state;
            User = user;
            DateQuoteSubmitted = dateQuoteSubmitted;
            DesignStartDate = designStartDate;
            FabricationStartDate = fabricationStartDate;
            QuoteFile = quoteFile;
            EngineeringFee = engineeringFee;
            EngineeringManagerId = engineeringManagerId;
            UpdateSpecifications(panelSpecifications);
            UpdateDrawings(drawings);
        }

        /// <summary>
        /// Passes a null user so that SetUser can attach one later, and generates a token only on
        /// this path.
        /// </summary>
        public static EngineeringProposal ForNewUser(string firstName, string lastName, string email, string companyName, string projectName, string notes, string phone, State state, IEnumerable<PanelSpecification> panelSpecifications, DateTime dateQuoteSubmitted, DateTime? designStartDate, DateTime? fabricationStartDate, TelroriaFile quoteFile, decimal engineeringFee, IEnumerable<TelroriaFile> drawings, Guid? engineeringManagerId)
        {
            var ret = new EngineeringProposal(firstName, lastName, email, companyName, projectName, notes, phone, state, null, panelSpecifications, dateQuoteSubmitted, designStartDate, fabricationStartDate, quoteFile, engineeringFee, drawings, engineeringManagerId);
            ret.GenerateToken();
            return ret;
        }

      
        internal void SetNotes(string notes)
        {
            Notes = notes;
        }

        /// <summary>
        /// Copies the six management fields from info in one step. QuoteFile and EngineeringFee
        /// also have public setters, but the dates and manager id change only here or in the
        /// constructor.
        /// </summary>
        public void UpdateMangementRelatedInfo(IHaveManagementRelatedInfo info)
        {
            this.DateQuoteSubmitted = info.DateQuoteSubmitted;
            this.DesignStartDate = info.DesignStartDate;
            this.FabricationStartDate = info.FabricationStartDate;
            this.EngineeringFee = info.EngineeringFee;
            this.QuoteFile = info.QuoteFile;
            this.EngineeringManagerId = info.EngineeringManagerId;
        }


        /// <summary>
        /// Leaves FirstName, LastName, Email, CompanyName and Phone null and skips GenerateToken,
        /// so Token stays null.
        /// </summary>
        public static EngineeringProposal ForExistingUser(User user, string projectName, string notes, State state, IEnumerable<PanelSpecification> panelSpecifications, DateTime dateQuoteSubmitted, DateTime? designStartDate, DateTime? fabricationStartDate, TelroriaFile quoteFile, decimal engineeringFee, IEnumerable<TelroriaFile> drawings, Guid? engineeringManagerId)
        {
            return new EngineeringProposal(null, null, null, null, projectName, notes, null, state, user, panelSpecifications, dateQuoteSubmitted, designStartDate, fabricationStartDate, quoteFile, engineeringFee, drawings, engineeringManagerId);
        }

        /// <summary>
        /// A new random Guid in its default hyphenated string form.
        /// </summary>
        private void GenerateToken()
        {
            Token = Guid.NewGuid().ToString();
        }

        #endregion

        internal void SetUser(User user)
        {
            Check.NotNull(user, nameof(user));
            // Throws when a user is already attached or when the user's email differs from the
            // proposal's Email. The != comparison is ordinal and case-sensitive, so addresses that
            // differ only in case are rejected. A proposal made by ForExistingUser already has a
            // User, so this always throws for it.
            if (User != null || user.Email != Email)
            {
                throw new InvalidOperationException("Cannot overrite an existing user");
            }
            this.User = user;
        }


        /// <summary>
        /// Always sets Status to Active. fistTimeAcceptance is true only on the first call. For
        /// example, accept, put on hold and accept again yields true and then false.
        /// </summary>
        internal void AcceptProposal(out bool fistTimeAcceptance)
        {
            Status = EngineeringProposalStatus.Active;
            fistTimeAcceptance = AcceptedOnce == false;
            AcceptedOnce = true;

        }

        public bool AcceptedOnce
        {
            get => _acceptedOnce;
            private set
            {
                _acceptedOnce = value;
            }
        }

        internal void Quote()
        {
            Status = EngineeringProposalStatus.Quoted;
        }

        /// <summary>
        /// Returns Status to Pending, the value a new proposal starts with; AcceptedOnce is left
        /// unchanged.
        /// </summary>
        internal void PutOnHold()
        {
            Status = EngineeringProposalStatus.Pending;
        }

        internal void UpdateSpecifications(IEnumerable<PanelSpecification> specs)
        {
            // Hands the new specs to ComplexUpdate with an identity selector, so each
            // specification itself is the selected value.
            PanelSpecifications.ComplexUpdate(specs, spec => spec);
        }

        /// <summary>
        /// Replaces the collection outright with an array built from drawings instead of editing
        /// the existing set. A null argument makes ToArray throw ArgumentNullException.
        /// </summary>
        internal void UpdateDrawings(IEnumerable<TelroriaFile> drawings)
        {
            Drawings = drawings.ToArray();
        }
    }


    public class PanelSpecification : ValueObject
    {
        public string PanelType { get; private set; }
        public decimal GrossSquareFeet { get; private set; }
        public int NumberOfPunched { get; set; }
        public PanelSpecification(string panelType, decimal grossSquareFeet, int numberOfPunched)
        {
            PanelType = panelType;
            GrossSquareFeet = grossSquareFeet;
            NumberOfPunched = numberOfPunched;
        }

        /// <summary>
        /// Lists only PanelType and GrossSquareFeet, so NumberOfPunched, which also has a public
        /// setter, plays no part in anything built on these values.
        /// </summary>
        protected override IEnumerable<object> GetValues()
        {
            yield return PanelType;
            yield return GrossSquareFeet;
        }
    }


    /// <summary>
    /// Stores a point-in-time record of an EngineeringProposal's fields, linked back by
    /// EngineeringProposalId, with users held as UserLog values instead of User references.
    /// </summary>
    public class EngineeringProposalSnapshot : Entity, IAggregateRoot
    {
        public Guid EngineeringProposalId { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Email { get; private set; }
        public string CompanyName { get; private set; }
        public string ProjectName { get; private set; }
        public string Notes { get; private set; }
        public string Phone { get; private set; }
        public string Token { get; private set; }
        public DateTime DateQuoteSubmitted { get; private set; }

        public DateTime? DesignStartDate { get; private set; }
        public DateTime? FabricationStartDate { get; private set; }
        public virtual TelroriaFile QuoteFile { get; set; }
        public decimal EngineeringFee { get; set; }
        public EngineeringProposalStatus Status { get; private set; }
        public virtual UserLog EngineeringManager { get; private set; }
        public virtual UserLog User { get; private set; }
        public virtual State State { get; private set; }
        public virtual ICollection<PanelSpecification> PanelSpecifications { get; private set; } = new HashSet<PanelSpecification>();
        public virtual ICollection<TelroriaFile> Drawings { get; private set; } = new HashSet<TelroriaFile>();

        protected EngineeringProposalSnapshot()
        {

        }
        /// <summary>
        /// e must be non-null because e.Id is read first. When updateByTheSystem is true, CreatedBy
        /// is set to "System" after all copying.
        /// </summary>
        public EngineeringProposalSnapshot(EngineeringProposal e, bool updateByTheSystem = false)
        {
            this.EngineeringProposalId = e.Id;
            this.FirstName = e.FirstName;
            this.LastName = e.LastName;
            this.Email = e.Email;
            this.CompanyName = e.CompanyName;
            this.ProjectName = e.ProjectName;
            this.Notes = e.Notes;
            this.Phone = e.Phone;
            this.State = e.State;
            this.User = UserLog.FromUser(e.User);
            this.DateQuoteSubmitted = e.DateQuoteSubmitted;
            this.DesignStartDate = e.DesignStartDate;
            this.FabricationStartDate = e.FabricationStartDate;
            QuoteFile = e.QuoteFile;
            EngineeringFee = e.EngineeringFee;
            this.EngineeringManager = UserLog.FromUser(e.EngineeringManager);
            this.Status = e.Status;
            // Assigns the proposal's own collection instances instead of new ones, so the snapshot
            // and the proposal refer to the same collections after construction.
            this.PanelSpecifications = e.PanelSpecifications;
            this.Drawings = e.Drawings;
            if (updateByTheSystem)
            {
                this.CreatedBy = "System";
            }
        }
    }


    /// <summary>
    /// Captures a user's id, email and names as a value object, with all four fields listed in
    /// GetValues.
    /// </summary>
    public class UserLog : ValueObject
    {
        public Guid UserId { get; private set; }
        public string Email { get; private set; }
        
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        protected UserLog() { }
        /// <summary>
        /// Returns null for a null user, so a snapshot of a proposal without a user or engineering
        /// manager stores null in that place.
        /// </summary>
        public static UserLog FromUser(User user)
        {
            if (user == null)
            {
                return null;
            }
            return new UserLog()
            {
                Email = user.Email,
                FirstName = user.FirstName,
                UserId = user.Id,
                LastName = user.LastName
            };
        }

        protected override IEnumerable<object> GetValues()
        {
            yield return UserId;
            yield return Email;
            yield return FirstName;
            yield return LastName;
        }
    }
}
