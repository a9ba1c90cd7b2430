/*
 * Turns the cart into an order. The page shows a form beside the cart, and a valid post hands both
 * to the order service, empties the cart and shows the placed order.
 */
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Models;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class CheckoutController : Controller
{
    private readonly ICartService _cart;
    private readonly IOrderService _orders;

    public CheckoutController(ICartService cart, IOrderService orders)
    {
        _cart = cart;
        _orders = orders;
    }

    public IActionResult Index()
    {
        var cart = _cart.GetCart();
        if (cart.Lines.Count == 0)
        {
            return RedirectToAction(nameof(CartController.Index), "Cart");
        }
        return View(new CheckoutPage(new CheckoutForm(), cart));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Index(CheckoutForm form)
    {
        // An empty cart has nothing to order, whatever the form says.
        var cart = _cart.GetCart();
        if (cart.Lines.Count == 0)
        {
            return RedirectToAction(nameof(CartController.Index), "Cart");
        }
        if (!ModelState.IsValid)
        {
            // The rejected form goes back with the cart, so the shopper sees the errors next to
            // what they are ordering.
            return View(new CheckoutPage(form, cart));
        }
        var order = _orders.Place(form, cart);
        // Clearing comes after placing, so if placing throws, the shopper keeps the cart.
        _cart.Clear();
        return View("Confirmation", order);
    }
}
