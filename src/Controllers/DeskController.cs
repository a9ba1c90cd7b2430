/*
 * Runs a pin-protected staff desk. A correct pin at Login stores an "ok" marker and an expiry in
 * Unix seconds, eight hours ahead, in the session. Every other desk action first calls IsSignedIn,
 * which sends callers without a valid sign-in back to Index, where the login form is shown. Failed
 * attempts are counted per remote address through DeskGuard, which can lock a caller out before
 * the pin is even checked. Signed-in actions change order status and cloth prices, photos and
 * listings, then report the outcome through TempData and redirect.
 */
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using ObdaRio.Web.Models;
using ObdaRio.Web.Services;

namespace ObdaRio.Web.Controllers;

public class DeskController : Controller
{
    /// <summary>Marked 'ok' in the session once the pin matches.</summary>
    public const string SessionKey = "zfh.desk";
    /// <summary>
    /// Holds the expiry as Unix seconds in string form; Login writes it together with SessionKey.
    /// </summary>
    private const string ExpiryKey = "zfh.desk.until";
    /// <summary>
    /// Counted from the moment of login and never extended by activity, so a sign-in at 09:00 UTC
    /// stops working after 17:00 UTC.
    /// </summary>
    static readonly TimeSpan DeskLifetime = TimeSpan.FromHours(8);

    private readonly IOrderService _orders;
    private readonly ICatalogService _catalog;
    private readonly IConfiguration _configuration;
    private readonly DeskGuard _guard;

    public DeskController(IOrderService orders, ICatalogService catalog, IConfiguration configuration, DeskGuard guard)
    {
        _orders = orders;
        _catalog = catalog;
        _configuration = configuration;
        _guard = guard;
    }

    public IActionResult Index()
    {
        if (!IsSignedIn())
        {
            return View("Login", new DeskLoginForm());
        }
        return View(_orders.List());
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Login(DeskLoginForm form)
    {
        // Failures are keyed by remote address, so clients behind one address share one count and
        // one lockout.
        var caller = CallerKey();
        // The lock is checked before form validation, so a locked caller gets this message even
        // for an invalid form; the wait is rounded up, so 90 seconds shows as 2 minutes.
        if (_guard.IsLocked(caller, out var wait))
        {
            ModelState.AddModelError(string.Empty,
                $"पिन कई बार गलत हुआ। {Math.Ceiling(wait.TotalMinutes)} मिनट बाद कोशिश करें।");
            return View(form);
        }
        if (!ModelState.IsValid)
        {
            return View(form);
        }
        var expected = _configuration["Shop:Pin"] ?? "";
        // Compare without an early exit, so the check takes the same time
        // whether the first digit is right or the last one is wrong.
        if (!PinsMatch(form.Pin.Trim(), expected))
        {
            // Only a wrong pin counts toward the lockout; invalid forms return earlier without
            // calling Fail.
            _guard.Fail(caller);
            ModelState.AddModelError(string.Empty, "पिन गलत है।");
            return View(form);
        }
        // A success clears the caller's failure count before the session is written.
        _guard.Reset(caller);
        // Login at Unix time 1,000,000 stores 1,028,800, which is 8 × 3600 seconds later.
        var until = (DateTimeOffset.UtcNow + DeskLifetime).ToUnixTimeSeconds();
        HttpContext.Session.SetString(SessionKey, "ok");
        HttpContext.Session.SetString(ExpiryKey, until.ToString());
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Logout()
    {
        // Both keys are removed, so a later sign-in starts from a clean session.
        HttpContext.Session.Remove(SessionKey);
        HttpContext.Session.Remove(ExpiryKey);
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult Status(string number, OrderStatus status)
    {
        if (!IsSignedIn())
        {
            return RedirectToAction(nameof(Index));
        }
        // An unknown number or a refused change sets no message but still redirects.
        if (_orders.UpdateStatus(number, status))
        {
            TempData["Message"] = number + " अब " + OrderFlow.Hindi(status) + " है।";
        }
        return RedirectToAction(nameof(Index));
    }

    public IActionResult Clothes()
    {
        if (!IsSignedIn())
        {
            return RedirectToAction(nameof(Index));
        }
        return View(_catalog);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(6_000_000)]
    public IActionResult SaveCloth(int id, decimal price, IFormFile? photo)
    {
        if (!IsSignedIn())
        {
            return RedirectToAction(nameof(Index));
        }
        // A stream is opened only for a non-empty photo. It is disposed when this method returns,
        // so UpdateCloth must finish reading it within the call.
        using var stream = photo is { Length: > 0 } ? photo.OpenReadStream() : null;
        var saved = _catalog.UpdateCloth(id, price, stream, photo?.FileName, photo?.Length ?? 0, out var error);
        TempData["Message"] = saved ? "दाम और फोटो सेव हो गए।" : error;
        return RedirectToAction(nameof(Clothes));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [RequestSizeLimit(6_000_000)]
    public IActionResult AddCloth(string name, string nameHi, int categoryId, int brandId, decimal price,
        string audience, string sizes, IFormFile? photo)
    {
        if (!IsSignedIn())
        {
            return RedirectToAction(nameof(Index));
        }
        // Null names become empty strings and a blank audience becomes "Women"; any further checks
        // and the failure reason come from AddCloth.
        var draft = new ClothDraft
        {
            Name = name ?? "",
            NameHi = nameHi ?? "",
            CategoryId = categoryId,
            BrandId = brandId,
            Price = price,
            Audience = string.IsNullOrWhiteSpace(audience) ? "Women" : audience,
            Sizes = SplitSizes(sizes),
        };
        using var stream = photo is { Length: > 0 } ? photo.OpenReadStream() : null;
        var added = _catalog.AddCloth(draft, stream, photo?.FileName, photo?.Length ?? 0, out var error);
        TempData["Message"] = added is null ? error : added.Name + " दुकान में जुड़ गया।";
        return RedirectToAction(nameof(Clothes));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public IActionResult RemoveCloth(int id)
    {
        if (!IsSignedIn())
        {
            return RedirectToAction(nameof(Index));
        }
        // If RemoveCloth returns false, no message is set.
        if (_catalog.RemoveCloth(id))
        {
            TempData["Message"] = "कपड़ा दुकान से हटा दिया।";
        }
        return RedirectToAction(nameof(Clothes));
    }

    /// <summary>
    /// Blank input gives S, M, L, XL; " M, ,L " gives M and L; " , " has only empty parts, so it
    /// gives Free.
    /// </summary>
    private static string[] SplitSizes(string? sizes)
    {
        if (string.IsNullOrWhiteSpace(sizes))
        {
            return ["S", "M", "L", "XL"];
        }
        var parts = sizes.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        return parts.Length > 0 ? parts : ["Free"];
    }

    private bool IsSignedIn()
    {
        if (HttpContext.Session.GetString(SessionKey) != "ok")
        {
            return false;
        }
        // A missing or unparseable expiry counts as expired. A request at exactly the stored
        // second still passes, because the check uses a strict greater-than.
        if (!long.TryParse(HttpContext.Session.GetString(ExpiryKey), out var until)
            || DateTimeOffset.UtcNow.ToUnixTimeSeconds() > until)
        {
            // Clearing both keys makes later requests fail at the cheaper marker check.
            HttpContext.Session.Remove(SessionKey);
            HttpContext.Session.Remove(ExpiryKey);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Every request without a known remote address shares the single key "local".
    /// </summary>
    private string CallerKey() => HttpContext.Connection.RemoteIpAddress?.ToString() ?? "local";

    /// <summary>
    /// Compares the pin without an early exit. Plain SequenceEqual stops at the
    /// first wrong digit, which leaks how many leading digits were right.
    /// </summary>
    private static bool PinsMatch(string entered, string expected)
    {
        // Lengths are compared in UTF-8 bytes, so a Devanagari digit counts as three bytes against
        // an ASCII digit's one.
        var enteredBytes = Encoding.UTF8.GetBytes(entered);
        var expectedBytes = Encoding.UTF8.GetBytes(expected);
        if (enteredBytes.Length != expectedBytes.Length)
        {
            // Still walk the entered bytes, so a length mismatch is not the fast exit.
            CryptographicOperations.FixedTimeEquals(enteredBytes, enteredBytes);
            return false;
        }
        return CryptographicOperations.FixedTimeEquals(enteredBytes, expectedBytes);
    }
}
