using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

public interface IOrderService
{
    StoreOrder Place(CheckoutForm form, CartViewModel cart);

    StoreOrder? Find(string number);

    /// <summary>The order, but only when the phone number is the one it was placed with.</summary>
    StoreOrder? Track(string number, string phone);

    IReadOnlyList<StoreOrder> List();

    bool UpdateStatus(string number, OrderStatus status);
}
