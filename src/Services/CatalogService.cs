using Microsoft.EntityFrameworkCore;
using ObdaRio.Web.Data;
using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

// The shop's record of its clothes, read from and written to the database.
public class CatalogService : ICatalogService
{
    /// <summary>
    /// The only accepted audiences; a cloth always stores one of these exact spellings.
    /// </summary>
    private static readonly string[] Audiences = ["Men", "Women", "Kids"];

    // One lock for every operation that changes the catalog.
    private static readonly Lock Gate = new();

    private readonly ShopDbContext _db;
    private readonly string _photoFolder;

    public CatalogService(ShopDbContext db, IWebHostEnvironment environment)
    {
        _db = db;

        // Photos the shopkeeper adds are kept as files under wwwroot, not in the database.
        _photoFolder = Path.Combine(environment.WebRootPath, "uploads", "clothes");
        Directory.CreateDirectory(_photoFolder);
    }

    public IReadOnlyList<Category> Categories =>
        _db.Categories.AsNoTracking().OrderBy(category => category.Id).ToList();

    public IReadOnlyList<Brand> Brands =>
        _db.Brands.AsNoTracking().OrderBy(brand => brand.Id).ToList();

    public IReadOnlyList<Product> Products =>
        _db.Products.AsNoTracking().OrderBy(product => product.Id).ToList();

    public Category? FindCategory(string? slug) =>
        string.IsNullOrWhiteSpace(slug)
            ? null
            : _db.Categories.AsNoTracking().FirstOrDefault(category => category.Slug == slug);

    public Brand? FindBrand(string? slug) =>
        string.IsNullOrWhiteSpace(slug)
            ? null
            : _db.Brands.AsNoTracking().FirstOrDefault(brand => brand.Slug == slug);

    // Each call reads the product afresh from the database, so a price the shopkeeper just
    // changed is what a customer sees — there is no remembered copy to go stale.
    public Product? FindProduct(string slug) =>
        _db.Products.AsNoTracking().FirstOrDefault(product => product.Slug == slug);

    public Product? FindProduct(int id) =>
        _db.Products.AsNoTracking().FirstOrDefault(product => product.Id == id);

    /// <summary>
    /// First throws when no category has this id.
    /// </summary>
    public string CategoryName(int id) =>
        _db.Categories.Where(category => category.Id == id).Select(category => category.Name).First();

    public string BrandName(int id) =>
        _db.Brands.Where(brand => brand.Id == id).Select(brand => brand.Name).First();

    // Empty and missing filters mean "do not filter" — the same URL works with every box together.
    public IReadOnlyList<Product> Search(string? categorySlug, string? brandSlug, string? audience, string? query)
    {
        // The whole product list is read into memory and filtered there, not in the database.
        IEnumerable<Product> results = Products;

        var category = FindCategory(categorySlug);
        if (category != null)
        {
            results = results.Where(product => product.CategoryId == category.Id);
        }

        var brand = FindBrand(brandSlug);
        if (brand != null)
        {
            results = results.Where(product => product.BrandId == brand.Id);
        }

        // An audience outside the known three is ignored, so the results are unfiltered rather
        // than empty.
        if (!string.IsNullOrWhiteSpace(audience) && Audiences.Contains(audience, StringComparer.OrdinalIgnoreCase))
        {
            results = results.Where(product => product.Audience.Equals(audience, StringComparison.OrdinalIgnoreCase));
        }

        if (!string.IsNullOrWhiteSpace(query))
        {
            var term = query.Trim();
            // For each product left, BrandName and CategoryName each run their own database query.
            results = results.Where(product =>
                product.Name.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                product.NameHi.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                product.Fabric.Contains(term, StringComparison.OrdinalIgnoreCase) ||
                BrandName(product.BrandId).Contains(term, StringComparison.OrdinalIgnoreCase) ||
                CategoryName(product.CategoryId).Contains(term, StringComparison.OrdinalIgnoreCase));
        }

        return results.ToList();
    }

    // Change a cloth's price and, optionally, its photo — in one save, so a half-done edit
    // is never written. The new photo is checked before the product is touched: the cloth
    // never ends up pointing at a file that was not stored. Returns the reason on failure.
    public bool UpdateCloth(int id, decimal price, Stream? photo, string? fileName, long photoLength, out string? error)
    {
        lock (Gate)
        {
            var product = _db.Products.FirstOrDefault(item => item.Id == id);
            if (product == null)
            {
                error = "यह कपड़ा नहीं मिला।";
                return false;
            }

            if (!TryPrice(price, out error))
            {
                return false;
            }

            string? newImage = null;
            // The photo file is written before SaveChanges, and the old file is deleted before the
            // new address is saved.
            if (photo != null && !TryStorePhoto(product.Id, photo, fileName, photoLength, out newImage, out error))
            {
                return false;
            }

            var oldImage = product.ImagePath;
            product.Price = price;
            if (newImage != null)
            {
                product.ImagePath = newImage;
                DeletePhoto(oldImage);
            }

            _db.SaveChanges();
            error = null;
            return true;
        }
    }

    // Add one new cloth. The category and the brand must exist, and the audience must be
    // one of the known ones. A cloth with no size listed gets the one size "Free", and every
    // cloth added here is marked featured.
    public Product? AddCloth(ClothDraft draft, Stream? photo, string? fileName, long photoLength, out string? error)
    {
        lock (Gate)
        {
            if (string.IsNullOrWhiteSpace(draft.Name))
            {
                error = "कपड़े का नाम लिखें।";
                return null;
            }

            if (!TryPrice(draft.Price, out error))
            {
                return null;
            }

            if (!_db.Categories.Any(category => category.Id == draft.CategoryId)
                || !_db.Brands.Any(brand => brand.Id == draft.BrandId)
                || !Audiences.Contains(draft.Audience, StringComparer.OrdinalIgnoreCase))
            {
                error = "श्रेणी, ब्रांड या किसके लिए — इनमें से एक गलत है।";
                return null;
            }

            if (photo != null && !PhotoIsAllowed(fileName, photoLength, out error))
            {
                return null;
            }

            var name = draft.Name.Trim();
            var product = new Product
            {
                Name = name,
                NameHi = string.IsNullOrWhiteSpace(draft.NameHi) ? name : draft.NameHi.Trim(),
                Slug = UniqueSlug(name),
                CategoryId = draft.CategoryId,
                BrandId = draft.BrandId,
                Price = draft.Price,
                Description = "दुकान पर उपलब्ध।",
                Fabric = "दुकान का कपड़ा",
                Sizes = draft.Sizes.Length == 0 ? ["Free"] : draft.Sizes,
                Swatch = "linear-gradient(150deg,#3a1768,#f5c518)",
                Featured = true,
                Audience = Audiences.First(item => item.Equals(draft.Audience, StringComparison.OrdinalIgnoreCase))
            };

            // Saved first so the product has its database Id, which the photo's file name needs.
            _db.Products.Add(product);
            _db.SaveChanges();

            if (photo != null)
            {
                if (!TryStorePhoto(product.Id, photo, fileName, photoLength, out var image, out error))
                {
                    // When storing the photo fails, the new product is removed again, so no cloth
                    // is added without its requested photo.
                    _db.Products.Remove(product);
                    _db.SaveChanges();
                    return null;
                }

                product.ImagePath = image;
                _db.SaveChanges();
            }

            error = null;
            return product;
        }
    }

    // Take one cloth off the site. Returns false when there is no such cloth.
    public bool RemoveCloth(int id)
    {
        lock (Gate)
        {
            var product = _db.Products.FirstOrDefault(item => item.Id == id);
            if (product == null)
            {
                return false;
            }

            DeletePhoto(product.ImagePath);
            _db.Products.Remove(product);
            _db.SaveChanges();
            return true;
        }
    }

    private static bool TryPrice(decimal price, out string? error)
    {
        // Both ends are allowed: 1 and 100000 pass, 0.5 and 100001 fail.
        if (price < 1 || price > 100000)
        {
            error = "दाम 1 से 1,00,000 के बीच लिखें।";
            return false;
        }

        error = null;
        return true;
    }

    // A browser sends a picture from anywhere, so the server — not the browser — checks
    // its file extension and its size.
    private static bool PhotoIsAllowed(string? fileName, long length, out string? error)
    {
        var extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
        if (extension is not (".jpg" or ".jpeg" or ".png" or ".webp"))
        {
            error = "फोटो jpg, png या webp होनी चाहिए।";
            return false;
        }

        // 5 × 1024 × 1024 = 5,242,880 bytes; an empty upload (length 0) is refused too.
        if (length <= 0 || length > 5 * 1024 * 1024)
        {
            error = "फोटो 5 MB से छोटी रखें।";
            return false;
        }

        error = null;
        return true;
    }

    // Stores one cloth's new photo under a name of our own choosing, and only then returns
    // the address the shop prints — so the address in the list is always a real file, and
    // no file name the browser supplied becomes our file name. The returned address is not
    // saved in the database here.
    private bool TryStorePhoto(int id, Stream photo, string? fileName, long length, out string? imagePath, out string? error)
    {
        if (!PhotoIsAllowed(fileName, length, out error))
        {
            imagePath = null;
            return false;
        }

        var extension = Path.GetExtension(fileName ?? "").ToLowerInvariant();
        // For cloth 12 this gives "12-" followed by 32 hex digits and the extension, e.g. ".jpg",
        // so two uploads never share a name.
        var stored = $"{id}-{Guid.NewGuid():N}{extension}";
        var path = Path.Combine(_photoFolder, stored);
        using (var file = File.Create(path))
        {
            photo.CopyTo(file);
            imagePath = "/uploads/clothes/" + stored;
            error = null;
            return true;
        }
    }

    // Removes a photo this program stored; any other address is left alone.
    private void DeletePhoto(string? imagePath)
    {
        if (string.IsNullOrWhiteSpace(imagePath) || !imagePath.StartsWith("/uploads/clothes/", StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // Only the last segment of the address is used, so the deleted file is always inside the
        // photo folder.
        var path = Path.Combine(_photoFolder, Path.GetFileName(imagePath));
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    // The lower-case letters and the digits of the cloth's name, with a dash between the
    // words — "Gold Lurex Pallu" becomes "gold-lurex-pallu" — kept unique in the database.
    private string UniqueSlug(string name)
    {
        // Letters outside ASCII, such as Devanagari, turn into dashes; a name with no ASCII
        // letters or digits ends up as "cloth".
        var basic = new string(name.Trim().ToLowerInvariant().Select(character =>
            char.IsAsciiLetterOrDigit(character) ? character : '-').ToArray()).Trim('-');
        while (basic.Contains("--", StringComparison.Ordinal))
        {
            basic = basic.Replace("--", "-", StringComparison.Ordinal);
        }

        if (string.IsNullOrWhiteSpace(basic))
        {
            basic = "cloth";
        }

        var unique = basic;
        var number = 2;
        // A second "Gold Lurex Pallu" becomes "gold-lurex-pallu-2", a third "gold-lurex-pallu-3".
        while (_db.Products.Any(product => product.Slug == unique))
        {
            unique = $"{basic}-{number}";
            number++;
        }

        return unique;
    }
}
