using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ObdaRio.Web.Data;

namespace ObdaRio.Web.Tests;

/// <summary>
/// The real site over HTTP, on its own temporary SQLite file and web root, with the desk pin 4321.
/// </summary>
public class ShopFactory : WebApplicationFactory<Program>
{
    public const string Pin = "4321";

    public string Root { get; } = Directory.CreateTempSubdirectory("obdario-").FullName;

    public string TablePrefix { get; init; } = "";

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // Settings rather than app configuration, so Program.cs sees them while it registers services.
        builder.UseSetting("ConnectionStrings:Shop", "Data Source=" + Path.Combine(Root, "shop.db"));
        builder.UseSetting("Shop:Pin", Pin);
        builder.UseSetting("Shop:TablePrefix", TablePrefix);
        builder.UseWebRoot(Directory.CreateDirectory(Path.Combine(Root, "wwwroot")).FullName);
        if (TablePrefix.Length > 0)
        {
            // EF keeps one model per context type in its shared services; a prefixed model gets
            // services of its own, so it does not leak into the other sites of this test run.
            builder.ConfigureServices(services =>
                services.ConfigureDbContext<ShopDbContext>(options => options.EnableServiceProviderCaching(false)));
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
    }

    /// <summary>The page's text with its entities decoded, as a browser shows it.</summary>
    public static async Task<string> Text(HttpResponseMessage response)
        => WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());

    /// <summary>Opens the page, then posts to the action with the antiforgery token from its form.</summary>
    public static async Task<HttpResponseMessage> Post(HttpClient client, string page, string action,
        params (string Name, string Value)[] fields)
    {
        var token = await Token(client, page);
        var values = fields.Select(field => new KeyValuePair<string, string>(field.Name, field.Value))
            .Append(new("__RequestVerificationToken", token));
        return await client.PostAsync(action, new FormUrlEncodedContent(values));
    }

    public static async Task<string> Token(HttpClient client, string page)
    {
        var html = await client.GetStringAsync(page);
        return Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
    }

    /// <summary>The id of the first cloth whose form is on the page.</summary>
    public static string ProductId(string page)
        => Regex.Match(page, "name=\"productId\" value=\"(\\d+)\"").Groups[1].Value;

    /// <summary>Puts a cloth in the cart from its product page, as the page's form does.</summary>
    public static async Task AddToCart(HttpClient client, string slug, string size, int quantity)
    {
        var page = await client.GetStringAsync("/Shop/Details/" + slug);
        await Post(client, "/Shop/Details/" + slug, "/Cart/Add", ("productId", ProductId(page)), ("size", size), ("quantity", quantity.ToString()));
    }

    /// <summary>Orders one linen kurta for the mobile and returns the order number.</summary>
    public static async Task<string> PlaceOrder(HttpClient client, string phone)
    {
        await AddToCart(client, "linen-kurta", "M", 1);
        var response = await Post(client, "/Checkout", "/Checkout",
            ("Form.Name", "Asha"), ("Form.Phone", phone), ("Form.Address", "12 Ganga Lane"));
        return Regex.Match(await response.Content.ReadAsStringAsync(), @"IXBETEC-\d{6}-\d{4}").Value;
    }
}
