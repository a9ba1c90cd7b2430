/*
 * Cart lines are addressed by product id and size together, so one product in two sizes makes two
 * lines.
 */
using ObdaRio.Web.Models;

namespace ObdaRio.Web.Services;

public interface ICartService
{
    CartViewModel GetCart();

    int Count { get; }

    void Add(int productId, string size, int quantity);

    void Update(int productId, string size, int quantity);

    void Remove(int productId, string size);

    void Clear();
}
