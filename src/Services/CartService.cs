/*
 * Keeps a cart as a JSON list of product id, size and quantity lines stored under one session key,
 * and rebuilds full product details from the catalog each time the cart is shown. Each change
 * reads the whole list, edits it in memory and writes it all back, so every edit is a Read
 * followed by a Save. A line is matched by product id and size together.
 */
using System.Text.Json;
using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

// A shopping basket kept in the HTTP session — a small amount of memory the server keeps
// for one browser at a time.
public class CartService : ICartService
{
    private const string SessionKey = "zfh.cart";

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ICatalogService _catalog;

    public CartService(IHttpContextAccessor httpContextAccessor, ICatalogService catalog)
    {
        _httpContextAccessor = httpContextAccessor;
        _catalog = catalog;
    }

    /// <summary>
    /// Throws when there is no current request or session, so every member needs an active request
    /// with sessions enabled.
    /// </summary>
    private ISession Session =>
        _httpContextAccessor.HttpContext?.Session
        ?? throw new InvalidOperationException("Session is not available.");

    /// <summary>
    /// Counts distinct lines, not the sum of their quantities, and looks up every product to do so.
    /// </summary>
    public int Count => GetCart().Lines.Count;

    public CartViewModel GetCart()
    {
        // Lines whose product the catalog no longer finds are left out of the view, but they stay
        // in the stored list.
        var lines = Read()
            .Select(line =>
            {
                var product = _catalog.FindProduct(line.ProductId);
                return product == null
                    ? null
                    : new CartLineView { Product = product, Size = line.Size, Quantity = line.Quantity };
            })
            .Where(line => line != null)
            .Cast<CartLineView>()
            .ToList();

        return new CartViewModel { Lines = lines };
    }

    public void Add(int productId, string size, int quantity)
    {
        var lines = Read();
        var existing = lines.FirstOrDefault(line => line.ProductId == productId && line.Size == size);
        if (existing == null)
        {
            lines.Add(new CartLine
            {
                ProductId = productId,
                Size = size,
                Quantity = Math.Clamp(quantity, 1, 10)
            });
        }
        else
        {
            // Adding to an existing line caps the total at 10, so 8 plus 5 stores 10.
            existing.Quantity = Math.Clamp(existing.Quantity + quantity, 1, 10);
        }

        Save(lines);
    }

    public void Update(int productId, string size, int quantity)
    {
        var lines = Read();
        var existing = lines.FirstOrDefault(line => line.ProductId == productId && line.Size == size);
        if (existing == null)
        {
            return;
        }

        // Zero or less deletes the line; an unknown line returns early without saving.
        if (quantity <= 0)
        {
            lines.Remove(existing);
        }
        else
        {
            existing.Quantity = Math.Clamp(quantity, 1, 10);
        }

        Save(lines);
    }

    public void Remove(int productId, string size)
    {
        var lines = Read();
        lines.RemoveAll(line => line.ProductId == productId && line.Size == size);
        Save(lines);
    }

    public void Clear()
    {
        Session.Remove(SessionKey);
    }

    private List<CartLine> Read()
    {
        var json = Session.GetString(SessionKey);
        if (string.IsNullOrWhiteSpace(json))
        {
            return [];
        }

        try
        {
            // Unreadable or null JSON gives an empty cart, and the next save overwrites it.
            return JsonSerializer.Deserialize<List<CartLine>>(json) ?? [];
        }
        catch (JsonException)
        {
            return [];
        }
    }

    private void Save(List<CartLine> lines)
    {
        Session.SetString(SessionKey, JsonSerializer.Serialize(lines));
    }
}
