/*
 * Drives the cart and checkout over HTTP against one shared site. Each test makes its own client,
 * and so has its own cookies and cart, but both tests write to the same database.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Tests;

public class CartTests : IClassFixture<ShopFactory>
{
    private readonly ShopFactory _factory;

    public CartTests(ShopFactory factory) => _factory = factory;

    /// <summary>
    /// Reads the number in the cart badge, and returns an empty string when the page has no badge.
    /// </summary>
    private static string Header(string page) => Regex.Match(page, "class=\"cart-count\">(\\d+)<").Groups[1].Value;

    [Fact]
    public async Task CartCountsLinesAndSumsPrices()
    {
        var client = _factory.CreateClient();
        await ShopFactory.AddToCart(client, "check-shirt", "M", 2);
        await ShopFactory.AddToCart(client, "check-shirt", "L", 1);
        await ShopFactory.AddToCart(client, "linen-kurta", "M", 1);

        var page = await ShopFactory.Text(await client.GetAsync("/Cart"));
        // The badge shows three lines, though four units were added. The expected totals match
        // unit prices of 849 for the shirt and 1,274 for the kurta: 849 × 3 + 1,274 = 3,821, and
        // 4,496 − 3,821 = 675.
        Assert.Equal("3", Header(page));
        Assert.Contains("class=\"mrp\">₹4,496<", page);
        Assert.Contains("class=\"discount\">− ₹675<", page);
        Assert.Contains("class=\"total\">₹3,821<", page);

        // The first product form on the cart page is taken to be the check shirt's, so the same id
        // serves both the update and the remove below.
        var id = ShopFactory.ProductId(page);
        // Quantity 0 is expected to drop the L line, leaving 849 × 2 + 1,274 = 2,972.
        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Cart", "/Cart/Update", ("productId", id), ("size", "L"), ("quantity", "0")));
        Assert.Equal("2", Header(page));
        Assert.Contains("class=\"total\">₹2,972<", page);

        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Cart", "/Cart/Remove", ("productId", id), ("size", "M")));
        Assert.Equal("1", Header(page));
        Assert.Contains("class=\"total\">₹1,274<", page);
    }

    [Fact]
    public async Task CheckoutValidatesThenPlacesTheCartAndEmptiesIt()
    {
        var client = _factory.CreateClient();
        await ShopFactory.AddToCart(client, "banarasi-saree", "Free", 2);

        var page = await ShopFactory.Text(await ShopFactory.Post(client, "/Checkout", "/Checkout",
            ("Form.Name", ""), ("Form.Phone", "9876543210"), ("Form.Address", "12 Ganga Lane")));
        Assert.Contains("नाम लिखें", page);
        // The rejected post leaves the cart as it was, still holding its one line.
        Assert.Equal("1", Header(page));

        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Checkout", "/Checkout",
            ("Form.Name", "Asha"), ("Form.Phone", "9876543210"), ("Form.Address", "12 Ganga Lane")));
        // The middle six digits of the order number are expected to be today's date as yyMMdd.
        var number = Regex.Match(page, @"<h1>(IXBETEC-(\d{6})-\d{4})</h1>");
        Assert.True(number.Success, page);
        Assert.Equal(DateTime.Now.ToString("yyMMdd"), number.Groups[2].Value);
        Assert.Contains("Banarasi Silk Saree · Free × 2</span><span>₹8,498<", page);
        Assert.Contains("<span>नकद, डिलीवरी पर</span><span>₹8,498</span>", page);
        Assert.Contains("href=\"https://wa.me/919000000000?text=", page);
        Assert.Equal("0", Header(page));

        using var scope = _factory.Services.CreateScope();
        // Single holds because only this test in the class places an order on the shared database.
        var order = Assert.Single(scope.ServiceProvider.GetRequiredService<IOrderService>().List());
        Assert.Equal(number.Groups[1].Value, order.Number);
        Assert.Equal("9876543210", order.Phone);
    }
}
