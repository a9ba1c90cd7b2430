/*
 * Lists and shows products. Index filters through the catalog's Search, sorts in memory here, and
 * passes ShopPage both the raw query values and the category and brand they resolve to, so the
 * page can repeat the chosen filters. Details looks up a product by slug and picks up to four
 * related products.
 */
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Models;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class ShopController : Controller
{
    private readonly ICatalogService _catalog;

    public ShopController(ICatalogService catalog)
    {
        _catalog = catalog;
    }

    public IActionResult Index(string category, string brand, string audience, string q, string sort)
    {
        var matches = _catalog.Search(category, brand, audience, q);
        // An unknown or missing sort falls to the default order, featured first and then by name;
        // the raw sort value is still passed on.
        IReadOnlyList<Product> sorted = sort switch
        {
            "price-asc" => matches.OrderBy(product => product.SalePrice).ToList(),
            "price-desc" => matches.OrderByDescending(product => product.SalePrice).ToList(),
            "name" => matches.OrderBy(product => product.Name).ToList(),
            _ => matches.OrderByDescending(product => product.Featured).ThenBy(product => product.Name).ToList(),
        };
        var page = new ShopPage(
            category,
            brand,
            audience,
            q,
            _catalog.FindCategory(category),
            _catalog.FindBrand(brand),
            _catalog.Categories,
            _catalog.Brands,
            sorted,
            sort);
        return View(page);
    }

    public IActionResult Details(string id)
    {
        var product = _catalog.FindProduct(id);
        if (product is null)
        {
            // Sets a 404 status but still renders the NotFound view.
            Response.StatusCode = StatusCodes.Status404NotFound;
            return View("NotFound");
        }
        var related = _catalog.Products
            .Where(item => item.CategoryId == product.CategoryId && item.Id != product.Id)
            .Take(4)
            .ToList();
        // When no other product shares the category, the first four of any products are used,
        // still leaving out the product itself.
        if (related.Count == 0)
        {
            related = _catalog.Products.Where(item => item.Id != product.Id).Take(4).ToList();
        }
        return View(new ProductPage(product, related));
    }
}
