using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

public interface ICatalogService
{
    IReadOnlyList<Category> Categories { get; }

    IReadOnlyList<Brand> Brands { get; }

    IReadOnlyList<Product> Products { get; }

    /// <summary>
    /// Categories, brands and products are looked up by slug from URLs; products also by numeric id
    /// from the desk.
    /// </summary>
    Category? FindCategory(string? slug);

    Brand? FindBrand(string? slug);

    Product? FindProduct(string slug);

    Product? FindProduct(int id);

    string CategoryName(int id);

    string BrandName(int id);

    /// <summary>
    /// Any null filter is taken as no filter on that field.
    /// </summary>
    IReadOnlyList<Product> Search(string? categorySlug, string? brandSlug, string? audience, string? query);

    /// <summary>Saves a new price and, if one is given, a photo. Returns false with a reason on failure.</summary>
    bool UpdateCloth(int id, decimal price, Stream? photo, string? fileName, long photoLength, out string? error);

    /// <summary>Adds a cloth the shopkeeper listed. Returns it, or null with a reason.</summary>
    Product? AddCloth(ClothDraft draft, Stream? photo, string? fileName, long photoLength, out string? error);

    /// <summary>Takes a cloth off the shop.</summary>
    bool RemoveCloth(int id);
}
