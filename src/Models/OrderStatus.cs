namespace ObdaRio.Web.Models;

/// <summary>Where an order stands, declared in the order the desk moves it along.</summary>
public enum OrderStatus : int
{
    /// <summary>
    /// The numbers follow the delivery order, but UpdateStatus accepts any status in any direction,
    /// including back to an earlier one.
    /// </summary>
    Placed = 0,
    Confirmed = 1,
    Packed = 2,
    OutForDelivery = 3,
    Delivered = 4,
    /// <summary>
    /// Cancelled comes last numerically but is not a step. Code comparing statuses by number would
    /// wrongly place it after Delivered.
    /// </summary>
    Cancelled = 5
}

public static class OrderFlow
{
    /// <summary>The path a normal order walks, in order. Cancelled is not part of it.</summary>
    public static readonly OrderStatus[] Steps =
    [
        OrderStatus.Placed,
        OrderStatus.Confirmed,
        OrderStatus.Packed,
        OrderStatus.OutForDelivery,
        OrderStatus.Delivered
    ];

    /// <summary>Short Devanagari label for the badge and the timeline.</summary>
    public static string Hindi(OrderStatus status) => status switch
    {
        OrderStatus.Placed => "ऑर्डर मिला",
        OrderStatus.Confirmed => "दुकान ने कन्फर्म किया",
        OrderStatus.Packed => "पैक हो गया",
        OrderStatus.OutForDelivery => "डिलीवरी पर है",
        OrderStatus.Delivered => "पहुँच गया",
        OrderStatus.Cancelled => "रद्द",
        _ => status.ToString()
    };

    /// <summary>One line about what the step means for the customer.</summary>
    public static string Detail(OrderStatus status) => status switch
    {
        OrderStatus.Placed => "आपका ऑर्डर दुकान के डेस्क पर पहुँच गया है।",
        OrderStatus.Confirmed => "दुकान ने कपड़ा और पता जाँच लिया है।",
        OrderStatus.Packed => "कपड़ा पैक होकर निकलने के लिए तैयार है।",
        OrderStatus.OutForDelivery => "ऑर्डर आपके पते की तरफ निकल चुका है। पैसा कपड़ा मिलने पर।",
        OrderStatus.Delivered => "ऑर्डर पहुँच चुका है।",
        OrderStatus.Cancelled => "यह ऑर्डर रद्द कर दिया गया है।",
        _ => ""
    };
}

/// <summary>One move on an order's status, kept so the order's whole history can be shown.</summary>
public class StatusEvent
{
    /// <summary>
    /// This breaks ties between events that share the same At.
    /// </summary>
    public int Id { get; set; }
    public string OrderNumber { get; set; } = "";
    public OrderStatus Status { get; set; }
    public DateTime At { get; set; }
    public string Note { get; set; } = "";
}
