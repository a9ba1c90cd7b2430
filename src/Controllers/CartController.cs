/*
 * Keeps the shopper's cart behind three antiforgery-checked posts and one page that shows it. The
 * cart itself lives in the injected cart service, and every post ends by redirecting to the cart
 * page.
 */
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class CartController : Controller
{
    private readonly ICartService _cart;

    public CartController(ICartService cart)
    {
        _cart = cart;
    }

    public IActionResult Index()
    {
        return View(_cart.GetCart());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Add(int productId, string size, int quantity)
    {
        _cart.Add(productId, size, quantity);
        // Redirecting instead of rendering means a browser refresh reloads the cart page rather
        // than posting the change again.
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Update(int productId, string size, int quantity)
    {
        _cart.Update(productId, size, quantity);
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Remove(int productId, string size)
    {
        _cart.Remove(productId, size);
        return RedirectToAction(nameof(Index));
    }
}
