namespace ObdaRio.Web.Models;

public static class StoreInfo
{
    /// <summary>
    /// These are digits only, in the same form as stored order phones.
    /// </summary>
    public const string Phone = "9000000000";
    public const string PhoneDisplay = "+91 90000 00000";
    public const string Email = "orders@shop.example";
    public const string WhatsAppUrl = "https://wa.me/919000000000";

    public const string AddressHi = "स्टेशन रोड, बाज़ार चौक";
    public const string AddressEn = "Station Road, Market Square · Near Clock Tower";

    /// <summary>Opens Google Maps on the shop when tapped — no embedded widget needed.</summary>
    public const string MapUrl = "https://www.google.com/maps/search/?api=1&query=Station+Road+Market+Square";

    /// <summary>The discount shown against every displayed price.</summary>
    public const decimal DiscountRate = 0.15m;

    /// <summary>
    /// Whole rupees with Indian digit grouping. For example, 125000 shows as "₹1,25,000" regardless
    /// of the server culture.
    /// </summary>
    public static string Inr(decimal amount)
        => string.Create(System.Globalization.CultureInfo.GetCultureInfo("en-IN"), $"₹{amount:N0}");
}

public class Category
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string NameHi { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Blurb { get; set; } = "";
}

public class Brand
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public string Slug { get; set; } = "";
    public string Tagline { get; set; } = "";
}

public class Product
{
    public int Id { get; set; }
    public int CategoryId { get; set; }
    public int BrandId { get; set; }
    public string Name { get; set; } = "";
    public string NameHi { get; set; } = "";

    /// <summary>Price the customer sees crossed out (MRP-style anchor, no decimals for Indian retail feel).</summary>
    public decimal Price { get; set; }

    /// <summary>Optional hosted photo path (e.g. <c>/images/products/ID.jpg</c>).</summary>
    public string? ImagePath { get; set; }

    public bool Featured { get; set; }
    public string Slug { get; set; } = "";
    public string Description { get; set; } = "";
    public string Fabric { get; set; } = "";
    public string[] Sizes { get; set; } = Array.Empty<string>();
    public string Swatch { get; set; } = "";
    public string Audience { get; set; } = "";

    /// <summary>The shop's selling price: the displayed price less 15 %, rounded to whole rupees.</summary>
    public decimal SalePrice => decimal.Round(Price * (1 - StoreInfo.DiscountRate), 0, MidpointRounding.AwayFromZero);

    /// <summary>What the customer saves by buying at the shop's price.</summary>
    public decimal Savings => Price - SalePrice;
}

public class ErrorViewModel
{
    public string? RequestId { get; set; }
    public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
}
