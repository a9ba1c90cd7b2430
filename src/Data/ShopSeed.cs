/*
 * Fills an empty shop database with three categories, three brands and six clothes in one save.
 * Each cloth's sizes, description and swatch are built from a few arguments.
 */
using ObdaRio.Web.Models;

namespace ObdaRio.Web.Data;

// The shop's first categories, brands and clothes. No screen adds a category or a brand, so
// these are the ones the desk can add clothes to.
public static class ShopSeed
{
    public static void Fill(ShopDbContext db)
    {
        // A database that already has a category has been filled before, so nothing is added twice.
        if (db.Categories.Any())
        {
            return;
        }

        // Categories and brands carry fixed ids 1 to 3 because the cloth rows below refer to them
        // by those numbers, while the clothes get their ids from the database.
        db.Categories.AddRange(
            new Category { Id = 1, Name = "Shirts", NameHi = "शर्ट", Slug = "shirts", Blurb = "रोज़ के लिए सूती और डेनिम शर्ट।" },
            new Category { Id = 2, Name = "Kurtas", NameHi = "कुर्ता", Slug = "kurtas", Blurb = "त्योहार और रोज़ के कुर्ते, कुर्तियाँ।" },
            new Category { Id = 3, Name = "Sarees", NameHi = "साड़ी", Slug = "sarees", Blurb = "सिल्क और कॉटन की साड़ियाँ।" });
        db.Brands.AddRange(
            new Brand { Id = 1, Name = "Rangrez", Slug = "rangrez", Tagline = "हाथ की छपाई, पक्के रंग।" },
            new Brand { Id = 2, Name = "Desi Loom", Slug = "desi-loom", Tagline = "करघे का बुना कपड़ा।" },
            new Brand { Id = 3, Name = "Chhota Nawab", Slug = "chhota-nawab", Tagline = "बच्चों के लिए आरामदेह कपड़े।" });
        // Only the check shirt, the linen kurta and the silk saree are seeded with featured set
        // true. The first two arguments of each call are the category and brand ids, so the Kids
        // Festive Kurta sits in Kurtas under brand 3.
        db.Products.AddRange(
            Cloth(1, 1, "Cotton Check Shirt", "सूती चेक शर्ट", "check-shirt", 999, "Men", "Cotton", true, "#1d3557,#a8dadc"),
            Cloth(2, 2, "Linen Kurta", "लिनन कुर्ता", "linen-kurta", 1499, "Men", "Linen", true, "#6b4226,#e9c46a"),
            Cloth(2, 2, "Chikan Cotton Kurti", "चिकन कुर्ती", "chikan-kurti", 1299, "Women", "Cotton", false, "#f1faee,#e76f51"),
            Cloth(2, 1, "Block Print Kurti", "ब्लॉक प्रिंट कुर्ती", "block-print-kurti", 899, "Women", "Cotton", false, "#264653,#2a9d8f"),
            Cloth(3, 1, "Banarasi Silk Saree", "बनारसी सिल्क साड़ी", "banarasi-saree", 4999, "Women", "Silk", true, "#7b2cbf,#f5c518"),
            Cloth(2, 3, "Kids Festive Kurta", "बच्चों का कुर्ता", "kids-festive-kurta", 799, "Kids", "Cotton", false, "#ffb703,#fb8500"));
        db.SaveChanges();
    }

    /// <summary>
    /// Builds an unsaved product. Sizes depend on the audience first: any Kids cloth gets age
    /// sizes, even the kurta in category 2. After that, category 3 gets a single Free size and
    /// everything else gets S to XL. For example, the saree call gets Free and the kids kurta gets
    /// 2-3Y, 4-5Y and 6-7Y. The colours string is a comma-separated list placed straight into a CSS
    /// linear-gradient, and the description joins the Hindi name with the fabric.
    /// </summary>
    private static Product Cloth(int categoryId, int brandId, string name, string nameHi, string slug, decimal price,
        string audience, string fabric, bool featured, string colours) => new()
    {
        CategoryId = categoryId,
        BrandId = brandId,
        Name = name,
        NameHi = nameHi,
        Slug = slug,
        Price = price,
        Audience = audience,
        Fabric = fabric,
        Featured = featured,
        Description = nameHi + ", " + fabric + " का, दुकान पर और घर पर डिलीवरी के साथ।",
        Sizes = audience == "Kids" ? ["2-3Y", "4-5Y", "6-7Y"] : categoryId == 3 ? ["Free"] : ["S", "M", "L", "XL"],
        Swatch = $"linear-gradient(150deg,{colours})",
    };
}
