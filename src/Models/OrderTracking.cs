using System.ComponentModel.DataAnnotations;

namespace ObdaRio.Web.Models;

/// <summary>What the customer types on the tracking page: the order number from the
/// invoice and the mobile it was placed with — the pair the order record is matched on.</summary>
public class TrackForm
{
    [Required(ErrorMessage = "ऑर्डर नंबर लिखें")]
    [Display(Name = "ऑर्डर नंबर")]
    public string Number { get; set; } = "";

    [Required(ErrorMessage = "वही मोबाइल नंबर लिखें जो ऑर्डर पर दिया था")]
    [RegularExpression(@"^[6-9]\d{9}$", ErrorMessage = "10 अंक का मोबाइल नंबर लिखें")]
    [Display(Name = "मोबाइल")]
    public string Phone { get; set; } = "";
}

/// <summary>The desk login: one pin guards the orders desk.</summary>
public class DeskLoginForm
{
    [Required(ErrorMessage = "दुकान का पिन लिखें")]
    [StringLength(12, MinimumLength = 4, ErrorMessage = "पिन 4 से 12 अक्षर का हो")]
    [Display(Name = "पिन")]
    public string Pin { get; set; } = "";
}

/// <summary>The delivery details asked at checkout — who the parcel goes to and how to
/// reach them. Name, phone and address are required; the note is optional.</summary>
public class CheckoutForm
{
    [Required(ErrorMessage = "नाम लिखें")]
    [StringLength(80)]
    [Display(Name = "नाम")]
    public string Name { get; set; } = "";

    [Required(ErrorMessage = "मोबाइल नंबर लिखें")]
    [RegularExpression(@"^[6-9]\d{9}$", ErrorMessage = "10 अंक का मोबाइल नंबर लिखें")]
    [Display(Name = "मोबाइल")]
    public string Phone { get; set; } = "";

    [Required(ErrorMessage = "पूरा पता लिखें")]
    [StringLength(240)]
    [Display(Name = "पता")]
    public string Address { get; set; } = "";

    /// <summary>
    /// The note is optional. Blank or whitespace-only notes are stored as null by
    /// OrderService.Place.
    /// </summary>
    [StringLength(240)]
    [Display(Name = "नोट")]
    public string? Note { get; set; }
}

public class OrderLine
{
    public int Id { get; set; }
    public string OrderNumber { get; set; } = "";
    public string Name { get; set; } = "";
    public string Size { get; set; } = "";
    public int Quantity { get; set; }
    public decimal UnitPrice { get; set; }
    /// <summary>
    /// This is computed from the frozen unit price and is never stored.
    /// </summary>
    public decimal LineTotal => UnitPrice * Quantity;
}

/// <summary>One customer order end to end: what was asked for, how and where, the price
/// the catalogue charged at that moment, and where it stands now.</summary>
public class StoreOrder
{
    /// <summary>
    /// The number is unique per order and ties lines and history to it through OrderNumber.
    /// </summary>
    public string Number { get; set; } = "";
    public string CustomerName { get; set; } = "";
    /// <summary>
    /// Only digits are stored. This is the key the tracking lookup compares against.
    /// </summary>
    public string Phone { get; set; } = "";
    public string Address { get; set; } = "";
    public string? Note { get; set; }
    public DateTime PlacedAt { get; set; }

    /// <summary>What the customer pays — the selling price, frozen at order time.</summary>
    public decimal Total { get; set; }
    /// <summary>
    /// This always equals the status of the latest history entry written through OrderService.
    /// </summary>
    public OrderStatus Status { get; set; }

    public List<OrderLine> Lines { get; set; } = new();
    public List<StatusEvent> History { get; set; } = new();
}
