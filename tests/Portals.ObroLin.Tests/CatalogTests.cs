/*
 * Checks the public product catalog endpoints with an anonymous client. Filtering products by a
 * category must also return products that sit only in its subcategories. The category list returns
 * roots with their children nested, and it can also be narrowed to the children of one parent.
 */
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Portals.ObroLin.Core.Products;
using Xunit;

namespace Portals.ObroLin.Tests
{
    [Collection(PortalCollection.Name)]
    public class CatalogTests
    {
        private readonly PortalFactory _factory;

        public CatalogTests(PortalFactory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task ProductsOfACategoryIncludeItsSubcategories()
        {
            var panels = new ProductCategory("Catalog Panels", null);
            // Child of panels, so it becomes the one nested child of that root.
            var wallPanels = new ProductCategory("Catalog Wall Panels", panels);
            var trim = new ProductCategory("Catalog Trim", null);
            var wallPanel = new Product("Wall panel", "WP-810", 8, 10, new[] { wallPanels });
            // Corner trim belongs only to the unrelated trim root, so it must not appear under
            // panels.
            await Portal.Store(_factory, panels, wallPanels, trim, wallPanel, new Product("Corner trim", "CT-1", null, null, new[] { trim }));
            // A client with no sign-in, so these reads must not need authentication.
            var anonymous = _factory.CreateClient();

            var inPanels = await anonymous.GetJson($"/api/products?categoryId={panels.Id}");
            var roots = await anonymous.GetJson("/api/product-categories");
            var children = await anonymous.GetJson($"/api/product-categories?parentCategoryId={panels.Id}");

            // The wall panel is linked to the subcategory only, so its presence shows the filter
            // descends one level; Single also fails if Corner trim leaks in.
            Assert.Equal("WP-810", inPanels.EnumerateArray().Single().GetProperty("partNumber").GetString());
            var root = roots.EnumerateArray().Single(c => c.GetProperty("id").GetGuid() == panels.Id);
            Assert.Equal("Catalog Wall Panels", root.GetProperty("children").EnumerateArray().Single().GetProperty("name").GetString());
            // Subcategories are not listed at the top level.
            Assert.DoesNotContain(roots.EnumerateArray(), c => c.GetProperty("id").GetGuid() == wallPanels.Id);
            Assert.Equal(wallPanels.Id, children.EnumerateArray().Single().GetProperty("id").GetGuid());
            // Without a categoryId every product is returned.
            Assert.Contains((await anonymous.GetJson("/api/products")).EnumerateArray(), p => p.GetProperty("partNumber").GetString() == "CT-1");
        }
    }
}
