using Microsoft.EntityFrameworkCore;
using ObdaRio.Web.Data;
using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

/// <summary>
/// Places orders, looks them up for the desk and for customer tracking, and records each status
/// change in the order's history.
/// </summary>
public class OrderService : IOrderService
{
    // A single lock serialises every write to the orders.
    private static readonly Lock Gate = new();

    private readonly ShopDbContext _db;

    public OrderService(ShopDbContext db) => _db = db;

    public StoreOrder Place(CheckoutForm form, CartViewModel cart)
    {
        // The lock spans both the free-number check and the save. Without it, two checkouts could
        // draw the same number and both find it free.
        using var _ = Gate.EnterScope();

        // Draw numbers until one is not taken yet, so no two orders share a number.
        string number;
        do
        {
            // The number is the date plus a four-digit draw, so it looks like
            // "IXBETEC-YYMMDD-NNNN". Only about nine thousand numbers exist per day, and the loop
            // slows as a busy day fills them.
            number = $"IXBETEC-{DateTime.Now:yyMMdd}-{Random.Shared.Next(1000, 9999)}";
        }
        while (_db.Orders.Any(order => order.Number == number));

        // One timestamp is used for both the order and its first history entry, so the "placed"
        // event never sorts before or after the order itself.
        var now = DateTime.Now;
        var order = new StoreOrder
        {
            Number = number,
            CustomerName = form.Name.Trim(),
            Phone = Digits(form.Phone),
            Address = form.Address.Trim(),
            Note = string.IsNullOrWhiteSpace(form.Note) ? null : form.Note.Trim(),
            PlacedAt = now,
            Total = cart.Total,
            Status = OrderStatus.Placed,
            Lines = cart.Lines.Select(line => new OrderLine
            {
                OrderNumber = number,
                Name = line.Product.Name,
                Size = line.Size,
                Quantity = line.Quantity,
                UnitPrice = line.Product.SalePrice
            }).ToList(),
            History =
            [
                new StatusEvent
                {
                    OrderNumber = number,
                    Status = OrderStatus.Placed,
                    At = now,
                    Note = "ग्राहक ने ऑर्डर रखा।"
                }
            ]
        };

        // The order, its lines and its first history entry are written together in one
        // SaveChanges.
        _db.Orders.Add(order);
        _db.SaveChanges();

        return order;
    }

    /// <summary>
    /// The number is trimmed before matching, so pasted numbers with stray spaces still match. A
    /// null number throws rather than returning null.
    /// </summary>
    public StoreOrder? Find(string number) => SortHistory(Ready()
        .FirstOrDefault(item => item.Number == number.Trim()));

    /// <summary>
    /// Returns null both when the number is unknown and when the phone differs, so a caller cannot
    /// tell which one failed.
    /// </summary>
    public StoreOrder? Track(string number, string phone)
    {
        var order = Find(number);
        // Phones are compared as digits only, on both sides, so "+91 …" or spaced input matches
        // only if its digit string equals the stored one.
        return order is null || order.Phone != Digits(phone) ? null : order;
    }

    /// <summary>
    /// Newest orders come first. Sorting the history happens in memory after loading, because
    /// SortHistory is not translatable to SQL.
    /// </summary>
    public IReadOnlyList<StoreOrder> List()
        => Ready()
            .OrderByDescending(order => order.PlacedAt)
            .AsEnumerable()
            .Select(SortHistory)
            .Where(order => order is not null)
            .Cast<StoreOrder>()
            .ToList();

    public bool UpdateStatus(string number, OrderStatus status)
    {
        // This uses the same lock as Place, so a status change never interleaves with a new
        // order's save.
        using var _ = Gate.EnterScope();

        var order = _db.Orders.Include(item => item.History).FirstOrDefault(item => item.Number == number.Trim());
        // Setting the current status again is a no-op that still reports success, so the history
        // gets no duplicate entry.
        if (order is null || order.Status == status)
        {
            return order is not null;
        }

        order.Status = status;
        order.History.Add(new StatusEvent
        {
            OrderNumber = order.Number,
            Status = status,
            At = DateTime.Now,
            Note = OrderFlow.Hindi(status)
        });
        _db.SaveChanges();
        return true;
    }

    /// <summary>
    /// These reads are not tracked, so the returned orders can be changed in memory without being
    /// saved by a later SaveChanges.
    /// </summary>
    private IQueryable<StoreOrder> Ready() => _db.Orders
        .AsNoTracking()
        .Include(order => order.Lines)
        .Include(order => order.History);

    private static StoreOrder? SortHistory(StoreOrder? order)
    {
        if (order is null)
        {
            return order;
        }

        // Two entries can share the same time, so the row id breaks the tie.
        order.History = order.History.OrderBy(entry => entry.At).ThenBy(entry => entry.Id).ToList();
        return order;
    }

    /// <summary>Keeps only the digits of a phone number so it can serve as the match key.</summary>
    private static string Digits(string value) => new(value.Where(char.IsDigit).ToArray());
}
