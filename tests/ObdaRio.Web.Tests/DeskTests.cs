/*
 * Checks the staff desk over HTTP: pin sign-in with its lockout and sign-out, that order status
 * changes need a signed-in desk, and the add, reprice and remove cycle of a cloth with an uploaded
 * photo. Each test builds its own site, because the wrong-pin count is held for the whole process
 * and would carry over between tests that share one.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace ObdaRio.Web.Tests;

public class DeskTests
{
    /// <summary>
    /// Posts the pin with the antiforgery token taken from the desk page.
    /// </summary>
    private static Task<HttpResponseMessage> SignIn(HttpClient client, string pin)
        => ShopFactory.Post(client, "/Desk", "/Desk/Login", ("Pin", pin));

    [Fact]
    public async Task PinSignsInLocksAfterFiveWrongTriesAndSignsOut()
    {
        using (var factory = new ShopFactory())
        {
            var client = factory.CreateClient();
            // Five wrong pins each get the wrong-pin message. The sixth attempt uses the right pin
            // and is still refused by the lockout.
            for (var attempt = 1; attempt <= 5; attempt++)
            {
                Assert.Contains("पिन गलत है।", await ShopFactory.Text(await SignIn(client, "0000")));
            }
            var page = await ShopFactory.Text(await SignIn(client, ShopFactory.Pin));
            Assert.Contains("पिन कई बार गलत हुआ। 15 मिनट बाद कोशिश करें।", page);
            Assert.DoesNotContain("/Desk/Logout", page);
        }

        // A new site starts with no wrong tries, so the same pin now signs in.
        using (var factory = new ShopFactory())
        {
            var client = factory.CreateClient();
            var page = await ShopFactory.Text(await SignIn(client, ShopFactory.Pin));
            Assert.Contains("<h1>ऑर्डर</h1>", page);

            page = await ShopFactory.Text(await ShopFactory.Post(client, "/Desk", "/Desk/Logout"));
            Assert.Contains("action=\"/Desk/Login\"", page);
            Assert.DoesNotContain("<h1>ऑर्डर</h1>", page);
        }
    }

    [Fact]
    public async Task StatusChangeIsRecordedOnlyWhenSignedIn()
    {
        using var factory = new ShopFactory();
        var customer = factory.CreateClient();
        var number = await ShopFactory.PlaceOrder(customer, "9876543210");

        var stranger = factory.CreateClient();
        // The stranger never signed in, so its Cancelled post must leave no trace; the tracking
        // page below must show no cancellation.
        await ShopFactory.Post(stranger, "/Desk", "/Desk/Status", ("number", number), ("status", "Cancelled"));

        var desk = factory.CreateClient();
        await SignIn(desk, ShopFactory.Pin);
        var page = await ShopFactory.Text(await ShopFactory.Post(desk, "/Desk", "/Desk/Status", ("number", number), ("status", "Packed")));
        Assert.Contains(number + " अब पैक हो गया है।", page);

        // The customer's tracking page shows Packed both as the current status and as an entry in
        // the history list.
        page = await ShopFactory.Text(await ShopFactory.Post(customer, "/Track", "/Track", ("Number", number), ("Phone", "9876543210")));
        Assert.Contains("<strong class=\"status\">पैक हो गया</strong>", page);
        Assert.Contains("· पैक हो गया</li>", page);
        Assert.DoesNotContain("रद्द", page);
    }

    [Fact]
    public async Task ClothIsAddedWithPhotoRepricedAndRemoved()
    {
        using var factory = new ShopFactory();
        var client = factory.CreateClient();
        await SignIn(client, ShopFactory.Pin);

        // The add form posts multipart data, so the token is read from the clothes page and added
        // by hand instead of going through Post.
        var token = await ShopFactory.Token(client, "/Desk/Clothes");
        var form = new MultipartFormDataContent
        {
            { new StringContent(token), "__RequestVerificationToken" },
            { new StringContent("Mul Dupatta"), "name" },
            { new StringContent("मलमल दुपट्टा"), "nameHi" },
            { new StringContent("2"), "categoryId" },
            { new StringContent("1"), "brandId" },
            { new StringContent("500"), "price" },
            { new StringContent("Women"), "audience" },
            { new StringContent("Free"), "sizes" },
            { new ByteArrayContent([0x89, 0x50, 0x4E, 0x47, 1, 2, 3]), "photo", "dupatta.png" },
        };
        var page = await ShopFactory.Text(await client.PostAsync("/Desk/AddCloth", form));
        Assert.Contains("Mul Dupatta दुकान में जुड़ गया।", page);

        page = await ShopFactory.Text(await client.GetAsync("/Shop?q=dupatta"));
        var photo = Regex.Match(page, "<img class=\"photo\" src=\"(/uploads/clothes/[^\"]+\\.png)\"").Groups[1].Value;
        // The photo is served back from the test's web root byte for byte.
        Assert.Equal([0x89, 0x50, 0x4E, 0x47, 1, 2, 3], await client.GetByteArrayAsync(photo));

        var id = ShopFactory.ProductId(await client.GetStringAsync("/Shop/Details/mul-dupatta"));
        // A price of 0 falls outside the 1 to 1,00,000 range and is refused. Then 600 is accepted
        // and shown struck through, with 510 after the discount.
        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Desk/Clothes", "/Desk/SaveCloth", ("id", id), ("price", "0")));
        Assert.Contains("दाम 1 से 1,00,000 के बीच लिखें।", page);
        await ShopFactory.Post(client, "/Desk/Clothes", "/Desk/SaveCloth", ("id", id), ("price", "600"));
        Assert.Contains("<s>₹600</s> <strong>₹510</strong>", await ShopFactory.Text(await client.GetAsync("/Shop?q=dupatta")));

        page = await ShopFactory.Text(await ShopFactory.Post(client, "/Desk/Clothes", "/Desk/RemoveCloth", ("id", id)));
        Assert.Contains("कपड़ा दुकान से हटा दिया।", page);
        Assert.DoesNotContain("Mul Dupatta", await ShopFactory.Text(await client.GetAsync("/Shop")));
        // Removing the cloth also deletes its photo file under the temporary web root, so the
        // photo's URL now gives 404.
        Assert.False(File.Exists(Path.Combine(factory.Root, "wwwroot", photo.TrimStart('/'))));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync(photo)).StatusCode);
    }
}
