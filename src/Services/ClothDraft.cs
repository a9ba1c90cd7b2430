namespace ObdaRio.Web.Services;

// One cloth's details from the owner's screen. `Sizes` lists the sizes the cloth comes in;
// a cloth with no size listed gets the one size "Free".
public class ClothDraft
{
    public required string Name { get; init; }

    public required string NameHi { get; init; }

    public int CategoryId { get; init; }

    public int BrandId { get; init; }

    public decimal Price { get; init; }

    /// <summary>
    /// Must be Men, Women or Kids, in any letter case, or the cloth is refused.
    /// </summary>
    public required string Audience { get; init; }

    /// <summary>
    /// An empty array gives the single size "Free".
    /// </summary>
    public required string[] Sizes { get; init; }
}
