/*
 * EF Core context that also serves as the unit of work. It maps Identity with Guid keys and the
 * domain model, including owned values, JSON-stored snapshot columns and Property<> members mapped
 * as owned types. Saving stamps audit fields and per-table serial numbers on changed entities,
 * writes through EF and queues a history entry for each change. It then loads null reference
 * navigations of added entities. Every entity the context tracks is passed to
 * LoadBeforeSetInterceptor.Attach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Portals.ObroLin.Core.Analytics;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Companies.Entities;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Core.EngineeringProposals;
using Portals.ObroLin.Core.Logging;
using Portals.ObroLin.Core.ProductQuotes;
using Portals.ObroLin.Core.Products;
using Portals.ObroLin.Core.ProjectCalcuations;
using Portals.ObroLin.Core.Projects;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Core.Requests.Entities;
using Portals.ObroLin.SharedKernel.Domain.Entities;
using Portals.ObroLin.SharedKernel.Timing;

namespace Portals.ObroLin.Web.Data
{
    public class ObroLinDbContext : IdentityDbContext<User, Role, Guid, IdentityUserClaim<Guid>, UserRole, IdentityUserLogin<Guid>, IdentityRoleClaim<Guid>, IdentityUserToken<Guid>>, IUnitOfWork
    {
        /// <summary>
        /// Receives the history entries built after each save.
        /// </summary>
        private readonly ILogsQueue _logsQueue;
        /// <summary>
        /// Supplies the request user name written into audit fields.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ObroLinDbContext(DbContextOptions<ObroLinDbContext> options, ILogsQueue logsQueue, IHttpContextAccessor httpContextAccessor) : base(options)
        {
            _logsQueue = logsQueue;
            _httpContextAccessor = httpContextAccessor;
            // Hooked up in the constructor so every entity this context tracks goes through
            // Attach.
            ChangeTracker.Tracked += LoadBeforeSetInterceptor.Attach;
        }

        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Runs the Identity mappings first; the configuration below refines the same User,
            // Role and UserRole types.
            base.OnModelCreating(builder);

            builder.Entity<User>(b =>
            {
                b.HasMany(u => u.UserRoles).WithOne(ur => ur.User).HasForeignKey(ur => ur.UserId);
                b.OwnsOne(u => u.Address);
                // These navigations are left out of the model for User.
                b.Ignore(u => u.OwnedProjectCalcs).Ignore(u => u.FactoryForProjectCalcs).Ignore(u => u.GCForProjectCalcs);
            });
            builder.Entity<Role>().HasMany(r => r.UserRoles).WithOne(ur => ur.Role).HasForeignKey(ur => ur.RoleId);
            // Composite keys of user and item or company, so the same pair can be stored only
            // once.
            builder.Entity<UserCompanyAssignment>().HasKey("UserId", nameof(UserCompanyAssignment.CompanyId));
            builder.Entity<FavoriteDetailItem>().HasKey("UserId", nameof(FavoriteDetailItem.DetailItemId));
            builder.Entity<DownloadedDetailItem>().HasKey("UserId", nameof(DownloadedDetailItem.DetailItemId));

            builder.Entity<Company>();
            builder.Entity<Country>();
            builder.Entity<State>();
            builder.Entity<AccessRequest>();
            builder.Entity<RequestCompanyAssignment>(b =>
            {
                b.HasKey("RequestId", nameof(RequestCompanyAssignment.CompanyId));
                b.HasOne(a => a.Request).WithMany(r => r.CompanyAssignments).HasForeignKey("RequestId");
            });

            builder.Entity<Category>().HasOne(c => c.Parent).WithMany(c => c.Children).OnDelete(DeleteBehavior.Cascade);
            builder.Entity<DetailItem>(b =>
            {
                b.OwnsOne(d => d.File);
                b.OwnsOne(d => d.Thumbnail);
            });
            builder.Entity<DetailItemCategory>(b =>
            {
                b.HasKey("DetailItemId", nameof(DetailItemCategory.CategoryId));
                b.HasOne(d => d.DetailItem).WithMany(d => d.DetailItemCategories).HasForeignKey("DetailItemId");
            });

            builder.Entity<Report>().OwnsOne(r => r.File);
            builder.Entity<WorkInProgressReport>();

            builder.Entity<Project>().HasMany(p => p.OtherAssignees).WithOne().IsRequired();
            // AutoInclude loads the assignees with every project query unless auto-includes are
            // ignored.
            builder.Entity<Project>().Navigation(p => p.OtherAssignees).AutoInclude();
            builder.Entity<ProjectAssignee>();

            builder.Entity<ProductCategory>().HasOne(c => c.Parent).WithMany(c => c.Children).OnDelete(DeleteBehavior.Cascade);
            builder.Entity<ProductProductCategory>(b =>
            {
                b.HasKey("ProductId", nameof(ProductProductCategory.ProductCategoryId));
                b.HasOne(p => p.Product).WithMany(p => p.ProductCategories).HasForeignKey("ProductId");
            });
            builder.Entity<ProductQuote>().HasMany(q => q.ProductSpecifications).WithOne().IsRequired();

            builder.Entity<EngineeringProposal>(b =>
            {
                b.OwnsOne(e => e.QuoteFile);
                // Each owned panel specification and drawing gets its own Guid key column named
                // Id.
                b.OwnsMany(e => e.PanelSpecifications, o => o.HasKey(o.Property<Guid>("Id").Metadata.Name));
                b.OwnsMany(e => e.Drawings, o => o.HasKey(o.Property<Guid>("Id").Metadata.Name));
                b.HasOne(e => e.EngineeringManager).WithMany().HasForeignKey(e => e.EngineeringManagerId);
                b.HasOne(e => e.User).WithMany();
            });
            builder.Entity<EngineeringProposalSnapshot>(b =>
            {
                b.Property(s => s.QuoteFile).HasConversion(Json<TelroriaFile>());
                // Snapshot values are stored as JSON text; the collections also get a JSON
                // comparer so changes inside a collection are detected, not only a replaced
                // reference.
                b.Property(s => s.PanelSpecifications).HasConversion(Json<ICollection<PanelSpecification>>(), JsonComparer<ICollection<PanelSpecification>>());
                b.Property(s => s.Drawings).HasConversion(Json<ICollection<TelroriaFile>>(), JsonComparer<ICollection<TelroriaFile>>());
                b.OwnsOne(s => s.User);
                b.OwnsOne(s => s.EngineeringManager);
            });

            builder.Entity<PropertyBluePrint>();
            builder.Entity<ProjectCalculation>(b =>
            {
                b.OwnsOne(p => p.CalculationResult);
                b.HasOne(p => p.Creator).WithMany(u => u.CreatedProjectCalcs);
                // Foreign keys are declared on ProjectCalculation, so each section's key column
                // sits on the calculation row under the given name.
                b.HasOne(p => p.OwnerInfo).WithOne().HasForeignKey<ProjectCalculation>("OwnerInfoId");
                b.HasOne(p => p.GCInfo).WithOne().HasForeignKey<ProjectCalculation>("GCInfoId");
                b.HasOne(p => p.FactoryInfo).WithOne().HasForeignKey<ProjectCalculation>("FactoryInfoId");
            });
            builder.Entity<ProjectCalculationUser>(b =>
            {
                b.Ignore(u => u.ProjectCalculation);
                b.HasOne(u => u.User).WithMany().HasForeignKey(u => u.UserId);
            });
            builder.Entity<ProjectCalculationOwner>();
            builder.Entity<ProjectCalculationGC>();
            builder.Entity<ProjectCalculationFactory>();
            // Each section type's Property<> members become owned types, found by reflection in
            // OwnProperties.
            OwnProperties<GCSection>(builder);
            OwnProperties<OwnerSection>(builder);
            OwnProperties<FactorySection>(builder);
            OwnProperties<SiteAndSubSection>(builder);
            OwnProperties<OtherSection>(builder);
            OwnProperties<TradeSelection>(builder);

            builder.Entity<LogEntry>();
            builder.Entity<AutoHistoryEntry>();

            // Single-column Guid keys of non-owned entities are marked never generated, so EF
            // inserts the Guid assigned in code, for example by Entity's constructor, and does not
            // expect the store to create it.
            foreach (var key in builder.Model.GetEntityTypes().Where(e => !e.IsOwned()).Select(e => e.FindPrimaryKey()).Where(k => k?.Properties.Count == 1 && k.Properties[0].ClrType == typeof(Guid)))
            {
                key.Properties[0].ValueGenerated = ValueGenerated.Never;
            }
        }

        private static void OwnProperties<TSection>(ModelBuilder builder) where TSection : class
        {
            var entity = builder.Entity<TSection>();
            // Only public properties whose type is a closed Property<T> are owned; other
            // properties keep the default mapping.
            foreach (var property in typeof(TSection).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Property<>)))
            {
                entity.OwnsOne(property.PropertyType, property.Name);
            }
        }

        private static ValueConverter<T, string> Json<T>()
        {
            // Default System.Text.Json options are used in both directions.
            return new ValueConverter<T, string>(v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null), v => JsonSerializer.Deserialize<T>(v, (JsonSerializerOptions)null));
        }

        private static ValueComparer<T> JsonComparer<T>()
        {
            // Two values are equal when their JSON text matches, and the hash is the hash of that
            // text, so equal JSON gives equal hashes.
            return new ValueComparer<T>((a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null),
                v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null).GetHashCode());
        }

        public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
        {
            // Entry states are brought up to date before they are read below.
            ChangeTracker.DetectChanges();
            var now = Clock.Now;
            var userName = _httpContextAccessor.HttpContext?.User.Identity?.Name;
            // Log entries, history entries and owned types are filtered out, so they get no
            // audits, serial numbers or history of their own.
            var changes = ChangeTracker.Entries()
                .Where(e => e.State is EntityState.Added or EntityState.Modified or EntityState.Deleted)
                .Where(e => e.Entity is not LogEntry && e.Entity is not AutoHistoryEntry && !e.Metadata.IsOwned())
                .ToList();

            // Last number given out per entity type in this save, so each type's table is queried
            // once and several new rows get consecutive numbers.
            var serialNumbers = new Dictionary<Type, int>();
            foreach (var entry in changes)
            {
                if (entry.Entity is IHaveAudits && entry.State == EntityState.Added)
                {
                    entry.Property(nameof(IHaveAudits.CreationDate)).CurrentValue = now;
                    // CreationDate is always overwritten; CreatedBy keeps a value already set and
                    // otherwise takes the request user name, which is null without a request.
                    entry.Property(nameof(IHaveAudits.CreatedBy)).CurrentValue ??= userName;
                }
                else if (entry.Entity is IHaveAudits && entry.State == EntityState.Modified)
                {
                    entry.Property(nameof(IHaveAudits.ModificationDate)).CurrentValue = now;
                    // ModifiedBy is always overwritten, so it becomes null when there is no
                    // request user.
                    entry.Property(nameof(IHaveAudits.ModifiedBy)).CurrentValue = userName;
                }

                if (entry.State == EntityState.Added && entry.Metadata.FindProperty("SerialNumber") != null)
                {
                    var type = entry.Metadata.ClrType;
                    if (!serialNumbers.TryGetValue(type, out var last))
                    {
                        // Starts from the table's current maximum, 0 when empty: with a maximum of
                        // 41 and two new rows of one type, they get 42 and 43.
                        last = await Database.SqlQueryRaw<int>($"SELECT COALESCE(MAX(\"SerialNumber\"), 0) AS \"Value\" FROM \"{entry.Metadata.GetTableName()}\"").SingleAsync(cancellationToken);
                    }
                    serialNumbers[type] = last + 1;
                    entry.Property("SerialNumber").CurrentValue = last + 1;
                }
            }

            // Kinds and changed values are captured before saving, because the save resets entry
            // states and modified flags; modified entries keep only their changed properties.
            var history = changes.Select(e => (Entry: e, Kind: e.State switch
            {
                EntityState.Added => ChangeKind.Added,
                EntityState.Deleted => ChangeKind.Deleted,
                _ => ChangeKind.Modified
            }, Values: e.State == EntityState.Modified ? ChangedValues(e, false) : null)).ToList();

            var result = await base.SaveChangesAsync(cancellationToken);

            foreach (var (entry, kind, values) in history)
            {
                // Primary key values are joined with commas, so a composite key yields both
                // values, for example "userId,companyId".
                var rowId = string.Join(",", entry.Metadata.FindPrimaryKey().Properties.Select(p => entry.Property(p.Name).CurrentValue));
                // Added entries serialise every property after the save; modified entries use the
                // values captured before it.
                _logsQueue.EnqueueAutoHistoryEntry(new AutoHistoryEntry(kind, entry.Metadata.ClrType.Name, rowId, kind == ChangeKind.Added ? ChangedValues(entry, true) : values));
            }

            // After saving, null non-owned reference navigations of added entities are loaded, so
            // an entity linked only by foreign key shows its related entity.
            foreach (var reference in history.Where(h => h.Kind == ChangeKind.Added).SelectMany(h => h.Entry.References).Where(r => r.CurrentValue == null && !r.Metadata.TargetEntityType.IsOwned()))
            {
                await reference.LoadAsync(cancellationToken);
            }

            return result;
        }

        private static string ChangedValues(EntityEntry entry, bool added)
        {
            // All properties for added entries, only modified ones otherwise; values become
            // strings keyed by property name, and null stays null.
            var values = entry.Properties
                .Where(p => added || p.IsModified)
                .ToDictionary(p => p.Metadata.Name, p => p.CurrentValue?.ToString());
            return JsonSerializer.Serialize(values);
        }
    }
}
