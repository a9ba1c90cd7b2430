namespace ObdaRio.Web.Models;

/// <summary>Which product, which size, how many. Prices are never stored here.</summary>
public class CartLine
{
    public int ProductId { get; set; }
    public string Size { get; set; } = "";
    public int Quantity { get; set; }
}

/// <summary>One cart line priced against the shop's own catalogue, ready for the cart,
/// the checkout summary and the invoice alike.</summary>
public class CartLineView
{
    public required Product Product { get; init; }
    public required string Size { get; init; }
    public int Quantity { get; init; }

    /// <summary>
    /// At the crossed-out price. For example, Price 1000 × 2 gives 2000.
    /// </summary>
    public decimal LineMrp => Product.Price * Quantity;
    /// <summary>
    /// At the selling price. For example, SalePrice 850 × 2 gives 1700.
    /// </summary>
    public decimal LineTotal => Product.SalePrice * Quantity;
}

public class CartViewModel
{
    public required IReadOnlyList<CartLineView> Lines { get; init; }

    /// <summary>What everything adds up to at the displayed price.</summary>
    public decimal Mrp => Lines.Sum(line => line.LineMrp);

    /// <summary>
    /// This is always the sum of the per-line savings. With the lines above, 2000 − 1700 gives 300.
    /// </summary>
    public decimal Discount => Mrp - Total;

    /// <summary>What the customer actually pays and what the invoice carries — the shop's selling price.</summary>
    public decimal Total => Lines.Sum(line => line.LineTotal);

    /// <summary>
    /// This counts pieces, not lines. Two lines of qty 2 and 1 give 3.
    /// </summary>
    public int Count => Lines.Sum(line => line.Quantity);
}
