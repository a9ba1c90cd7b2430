/*
 * Records bundle view data: the shop listing's filters and results, a product with related items,
 * and the checkout form with cart.
 */
using System.ComponentModel.DataAnnotations;

namespace ObdaRio.Web.Models;

/// <summary>
/// Every filter string, the active category and brand, and Sort may be null.
/// </summary>
public record ShopPage(
    string? CategorySlug,
    string? BrandSlug,
    string? Audience,
    string? Query,
    Category? ActiveCategory,
    Brand? ActiveBrand,
    IReadOnlyList<Category> Categories,
    IReadOnlyList<Brand> Brands,
    IReadOnlyList<Product> Products,
    string? Sort);

public record ProductPage(Product Product, IReadOnlyList<Product> Related);

public record CheckoutPage(CheckoutForm Form, CartViewModel Cart);
