/*
 * Checks that the home page lists only featured clothes, with links by category and brand slug.
 * Also checks that a configured table prefix either renames every table or stops the site from
 * starting.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ObdaRio.Web.Data;

namespace ObdaRio.Web.Tests;

public class HomeTests
{
    [Fact]
    public async Task HomeListsOnlyTheFeaturedClothes()
    {
        using var factory = new ShopFactory();
        var page = await ShopFactory.Text(await factory.CreateClient().GetAsync("/"));

        Assert.Contains("Cotton Check Shirt", page);
        Assert.Contains("Banarasi Silk Saree", page);
        // Block Print Kurti is seeded with featured set false.
        Assert.DoesNotContain("Block Print Kurti", page);
        Assert.Contains("/Shop?category=kurtas", page);
        Assert.Contains("/Shop?brand=desi-loom", page);
    }

    [Fact]
    public void TablePrefixGoesBeforeEveryTable()
    {
        using var factory = new ShopFactory { TablePrefix = "Dv" };
        using var scope = factory.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<ShopDbContext>();
        var tables = db.Database.SqlQueryRaw<string>("SELECT name AS Value FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'").ToList();

        // All six tables carry the prefix, and the seed still writes its six clothes into them.
        Assert.Equal(["DvBrands", "DvCategories", "DvOrderEvents", "DvOrderLines", "DvOrders", "DvProducts"], tables.Order());
        Assert.Equal(6, db.Products.Count());
    }

    [Fact]
    public void PrefixWithOtherCharactersStopsTheStart()
    {
        using var factory = new ShopFactory { TablePrefix = "Dv_" };
        // Building the client starts the host, and that is where the bad prefix throws.
        var error = Assert.Throws<InvalidOperationException>(() => factory.CreateClient());
        Assert.Equal("Shop:TablePrefix must contain only letters and digits.", error.Message);
    }
}
