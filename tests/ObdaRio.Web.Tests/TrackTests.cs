/*
 * Checks that tracking an order needs both its number and its mobile, and which message each kind
 * of bad input gets.
 */
namespace ObdaRio.Web.Tests;

public class TrackTests
{
    [Fact]
    public async Task OrderIsFoundOnlyWithItsNumberAndMobile()
    {
        using var factory = new ShopFactory();
        var client = factory.CreateClient();
        var number = await ShopFactory.PlaceOrder(client, "9876543210");

        // Spaces around the number are trimmed before the lookup.
        var page = await ShopFactory.Text(await ShopFactory.Post(client, "/Track", "/Track",
            ("Number", "  " + number + " "), ("Phone", "9876543210")));
        Assert.Contains("<h1>" + number + "</h1>", page);
        Assert.Contains("<strong class=\"status\">ऑर्डर मिला</strong>", page);
        Assert.Contains("Linen Kurta · M × 1", page);

        const string mismatch = "ऑर्डर नंबर और मोबाइल मेल नहीं खाते।";
        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Track", "/Track", ("Number", number), ("Phone", "9123456780")));
        Assert.Contains(mismatch, page);
        Assert.DoesNotContain("class=\"status\"", page);
        // An unknown number gets the same message as a wrong mobile, so the page does not reveal
        // which of the two failed.
        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Track", "/Track", ("Number", "IXBETEC-000000-0000"), ("Phone", "9876543210")));
        Assert.Contains(mismatch, page);

        // A ten-digit mobile starting with 5 fails validation before any lookup, so the mismatch
        // message is not shown.
        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Track", "/Track", ("Number", number), ("Phone", "5876543210")));
        Assert.Contains("10 अंक का मोबाइल नंबर लिखें", page);
        Assert.DoesNotContain(mismatch, page);
    }
}
