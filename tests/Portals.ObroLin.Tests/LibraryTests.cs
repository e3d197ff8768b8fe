/*
 * Checks the detail library API for categories and detail items. Query opens a new service scope
 * and database context for each read, so every check sees the state the API left. FindCategory
 * looks a category up by name because the create calls return nothing the tests read. Categories
 * nest only two levels, and deleting a category removes the item's link to it but keeps the item.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Portals.ObroLin.Core.DetailLibrary.Entities;
using Portals.ObroLin.Web.Data;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class LibraryTests
    {
        private readonly PortalFactory _factory;

        public LibraryTests(PortalFactory factory)
        {
            _factory = factory;
        }

        /// <summary>
        /// The scope, and with it the context, is disposed after the awaited query, so returned
        /// entities are detached.
        /// </summary>
        private async Task<T> Query<T>(Func<ObroLinDbContext, Task<T>> query)
        {
            using (var scope = _factory.Services.CreateScope())
            {
                return await query(scope.ServiceProvider.GetRequiredService<ObroLinDbContext>());
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when no category has the name and throws when several do,
        /// so test names must be unique.
        /// </summary>
        private Task<Category> FindCategory(string name)
        {
            return Query(c => c.Set<Category>().SingleOrDefaultAsync(x => x.Name == name));
        }

        [Fact]
        public async Task CategoriesAndDetailItemsAreAddedAndDeleted()
        {
            var admin = await _factory.SignedInClient();
            (await admin.PostJson("/api/library/categories", new { name = "Library Walls" })).EnsureSuccessStatusCode();
            var walls = await FindCategory("Library Walls");
            (await admin.PostJson("/api/library/categories", new { name = "Library Exterior", parentId = walls.Id })).EnsureSuccessStatusCode();
            var exterior = await FindCategory("Library Exterior");

            // The item is linked to both the parent and the child category at once.
            var added = await admin.PostJson("/api/library/items", new
            {
                number = "D-101", name = "Panel joint",
                file = new { name = "d101.pdf", physicalPath = "library/d101.pdf" },
                thumbnail = new { name = "d101.png", physicalPath = "library/d101.png" },
                categoryIds = new[] { walls.Id, exterior.Id }
            });

            Assert.Equal(HttpStatusCode.OK, added.StatusCode);
            var item = await Query(c => c.Set<DetailItem>().Include(d => d.DetailItemCategories).SingleAsync(d => d.Number == "D-101"));
            Assert.Equal("library/d101.pdf", item.File.PhysicalPath);
            // Both id lists are sorted, since the order of the link rows is not fixed.
            Assert.Equal(new[] { exterior.Id, walls.Id }.OrderBy(id => id), item.DetailItemCategories.Select(dc => dc.CategoryId).OrderBy(id => id));
            // Include loads Parent; without it Parent would not be loaded and the Id check would
            // fail.
            Assert.Equal(walls.Id, (await Query(c => c.Set<Category>().Include(x => x.Parent).SingleAsync(x => x.Id == exterior.Id))).Parent.Id);

            (await admin.DeleteAsync($"/api/library/categories/{exterior.Id}")).EnsureSuccessStatusCode();
            // Deleting the child category removes the row itself.
            Assert.Null(await FindCategory("Library Exterior"));
            // Only the item's link to the deleted category goes; the item and its link to walls
            // remain.
            Assert.Equal(walls.Id, (await Query(c => c.Set<DetailItem>().Include(d => d.DetailItemCategories).SingleAsync(d => d.Number == "D-101"))).DetailItemCategories.Single().CategoryId);

            (await admin.DeleteAsync($"/api/library/items/{item.Id}")).EnsureSuccessStatusCode();
            // Deleting the item removes its row.
            Assert.False(await Query(c => c.Set<DetailItem>().AnyAsync(d => d.Number == "D-101")));
        }

        [Fact]
        public async Task CategoriesStopAtTwoLevels()
        {
            var admin = await _factory.SignedInClient();
            (await admin.PostJson("/api/library/categories", new { name = "Level One" })).EnsureSuccessStatusCode();
            (await admin.PostJson("/api/library/categories", new { name = "Level Two", parentId = (await FindCategory("Level One")).Id })).EnsureSuccessStatusCode();

            // Level Two already has a parent, so adding under it would make a third level.
            var third = await admin.PostJson("/api/library/categories", new { name = "Level Three", parentId = (await FindCategory("Level Two")).Id });

            Assert.Equal(HttpStatusCode.BadRequest, third.StatusCode);
            Assert.Contains("Cannot add more than 2 levels", await third.Content.ReadAsStringAsync());
            // The rejected category is not stored.
            Assert.Null(await FindCategory("Level Three"));
        }
    }
}
