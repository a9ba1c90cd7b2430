namespace ObdaRio.Web.Models;

/// <summary>
/// Order stages; Cancelled is last in the list.
/// </summary>
public enum OrderStatus
{
    Placed,
    Confirmed,
    Packed,
    OutForDelivery,
    Delivered,
    Cancelled,
}
