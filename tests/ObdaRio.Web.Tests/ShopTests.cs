/*
 * Checks the shop list's filters and sorting, and the product page, against the seeded clothes,
 * with one site shared across the tests.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace ObdaRio.Web.Tests;

public class ShopTests : IClassFixture<ShopFactory>
{
    private readonly ShopFactory _factory;

    public ShopTests(ShopFactory factory) => _factory = factory;

    /// <summary>
    /// Card titles are read from every h3, so the page is assumed to use h3 for cards only.
    /// </summary>
    private static string[] CardNames(string page)
        => Regex.Matches(page, "<h3>(.*?)</h3>").Select(match => match.Groups[1].Value).ToArray();

    [Fact]
    public async Task FiltersTogetherAndSortByPrice()
    {
        var client = _factory.CreateClient();
        // Block Print Kurti matches q=cotton even though its name lacks the word; its seeded
        // fabric and description both hold it. The ascending sort puts 899 before 1,299.
        var page = await ShopFactory.Text(await client.GetAsync("/Shop?category=kurtas&audience=Women&q=cotton&sort=price-asc"));

        Assert.Equal(["Block Print Kurti", "Chikan Cotton Kurti"], CardNames(page));
        Assert.Contains("<option value=\"kurtas\" selected=\"selected\">", page);

        page = await ShopFactory.Text(await client.GetAsync("/Shop?brand=rangrez&sort=price-desc"));
        // Rangrez is brand 1 in the seed, so three clothes appear, from 4,999 down to 899.
        Assert.Equal(["Banarasi Silk Saree", "Cotton Check Shirt", "Block Print Kurti"], CardNames(page));
    }

    [Fact]
    public async Task ProductPageShowsClothesOfItsCategory()
    {
        var page = await ShopFactory.Text(await _factory.CreateClient().GetAsync("/Shop/Details/linen-kurta"));

        Assert.Contains("<h1>Linen Kurta</h1>", page);
        Assert.Contains("<s>₹1,499</s> <strong>₹1,274</strong>", page);
        // The other kurtas of category 2 are listed in seed order, without the linen kurta itself.
        Assert.Equal(["Chikan Cotton Kurti", "Block Print Kurti", "Kids Festive Kurta"], CardNames(page));
    }

    [Fact]
    public async Task UnknownSlugGivesTheNotFoundPage()
    {
        var response = await _factory.CreateClient().GetAsync("/Shop/Details/nothing-here");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        Assert.Contains("यह कपड़ा नहीं मिला", await ShopFactory.Text(response));
    }
}
