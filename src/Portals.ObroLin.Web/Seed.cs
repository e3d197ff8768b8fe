/*
 * Prepares the database at startup. It creates the schema if it is missing and adds each role
 * named by a public static field of RoleNames that is not stored yet. It seeds the United States
 * with its states only when no country exists. Then it creates the admin user from the "Admin"
 * configuration section if no user has that email. Every step checks before inserting, so running
 * it against a seeded database adds nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.Authentication.Entities;
using Portals.ObroLin.Core.Region.Entities;
using Portals.ObroLin.Web.Data;

namespace Portals.ObroLin.Web
{
    public static class Seed
    {
        /// <summary>
        /// Comma-separated "code:name" pairs, split at the first loop below.
        /// </summary>
        private const string UnitedStatesStates = "AL:Alabama,AK:Alaska,AZ:Arizona,AR:Arkansas,CA:California,CO:Colorado,CT:Connecticut,DE:Delaware,DC:District of Columbia,FL:Florida,GA:Georgia,HI:Hawaii,ID:Idaho,IL:Illinois,IN:Indiana,IA:Iowa,KS:Kansas,KY:Kentucky,LA:Louisiana,ME:Maine,MD:Maryland,MA:Massachusetts,MI:Michigan,MN:Minnesota,MS:Mississippi,MO:Missouri,MT:Montana,NE:Nebraska,NV:Nevada,NH:New Hampshire,NJ:New Jersey,NM:New Mexico,NY:New York,NC:North Carolina,ND:North Dakota,OH:Ohio,OK:Oklahoma,OR:Oregon,PA:Pennsylvania,RI:Rhode Island,SC:South Carolina,SD:South Dakota,TN:Tennessee,TX:Texas,UT:Utah,VT:Vermont,VA:Virginia,WA:Washington,WV:West Virginia,WI:Wisconsin,WY:Wyoming";

        public static async Task RunAsync(IServiceProvider services, IConfiguration configuration)
        {
            var context = services.GetRequiredService<ObroLinDbContext>();
            // EnsureCreatedAsync builds the schema straight from the model, without migrations,
            // and does nothing when the database already exists.
            await context.Database.EnsureCreatedAsync();

            // Each public static field is cast to string, so a non-string field in RoleNames would
            // throw here.
            var roleNames = typeof(RoleNames).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null));
            foreach (var roleName in roleNames.Where(name => !context.Roles.Any(r => r.Name == name)))
            {
                context.Roles.Add(new Role(roleName));
            }

            // Only the presence of a country is checked; if countries exist without states, no
            // states are added.
            if (!await context.Set<Country>().AnyAsync())
            {
                var unitedStates = new Country("United States", "US");
                context.Set<Country>().Add(unitedStates);
                foreach (var state in UnitedStatesStates.Split(',').Select(s => s.Split(':')))
                {
                    // For "AK:Alaska", state[1] is "Alaska" and state[0] is "AK".
                    context.Set<State>().Add(new State(state[1], state[0], unitedStates));
                }
            }
            // Roles must be saved before AddToRoleAsync below, which looks the role up by name in
            // the store.
            await context.SaveChangesAsync();

            var admin = configuration.GetSection("Admin");
            var userManager = services.GetRequiredService<UserManager<User>>();
            // UserManager throws when the email is null, so a missing Admin:Email setting stops
            // startup here.
            if (await userManager.FindByEmailAsync(admin["Email"]) == null)
            {
                var user = new User(admin["FirstName"], admin["LastName"], admin["Email"], null, false, false, true, null) { EmailConfirmed = true };
                var result = await userManager.CreateAsync(user, admin["Password"]);
                if (!result.Succeeded)
                {
                    // A rejected password or user aborts startup with all Identity error
                    // descriptions joined by spaces.
                    throw new InvalidOperationException(string.Join(" ", result.Errors.Select(e => e.Description)));
                }
                await userManager.AddToRoleAsync(user, RoleNames.Admin);
            }
        }
    }
}
