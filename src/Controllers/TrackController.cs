/*
 * Lets customers look up an order. GET shows an empty form; POST validates it, then asks the order
 * service to match the number and phone together, showing Result or the same form with one general
 * error.
 */
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Models;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class TrackController : Controller
{
    private readonly IOrderService _orders;

    public TrackController(IOrderService orders)
    {
        _orders = orders;
    }

    public IActionResult Index()
    {
        return View(new TrackForm());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Index(TrackForm form)
    {
        if (!ModelState.IsValid)
        {
            return View(form);
        }
        var order = _orders.Track(form.Number, form.Phone);
        if (order is null)
        {
            // The message does not say whether the number or the phone failed to match.
            ModelState.AddModelError(string.Empty,
                "ऑर्डर नंबर और मोबाइल मेल नहीं खाते। वही नंबर लिखें जो ऑर्डर पर दिया था।");
            return View(form);
        }
        return View("Result", order);
    }
}
