/*
 * Serves the public pages. Only Index builds a combined model, pairing the featured products with
 * every category and brand from the catalog.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Models;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class HomeController : Controller
{
    private readonly ICatalogService _catalog;

    public HomeController(ICatalogService catalog)
    {
        _catalog = catalog;
    }

    public IActionResult Index()
    {
        // Keeps catalog order; if nothing is featured, the list is empty.
        var featured = _catalog.Products.Where(product => product.Featured).ToList();
        return View(new HomePage(featured, _catalog.Categories, _catalog.Brands));
    }

    public IActionResult Brands()
    {
        return View(_catalog.Brands);
    }

    public IActionResult Contact()
    {
        return View();
    }

    public IActionResult Privacy()
    {
        return View();
    }

    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        // Prefers the current Activity id and falls back to the request's trace identifier;
        // caching is off, so each error response shows its own id.
        var model = new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier };
        return View(model);
    }
}
