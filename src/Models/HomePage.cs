namespace ObdaRio.Web.Models;

/// <param name="Featured">Products highlighted on the home page.</param>
/// <param name="Categories">Categories shown on the home page.</param>
/// <param name="Brands">Brands shown on the home page.</param>
public record HomePage(
    IReadOnlyList<Product> Featured,
    IReadOnlyList<Category> Categories,
    IReadOnlyList<Brand> Brands);
