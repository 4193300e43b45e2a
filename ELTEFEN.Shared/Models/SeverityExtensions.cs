/*
 * Maps an optional Severity to a palette color and a French display label; the severity chart uses
 * both to label and tint each row.
 */
namespace ELTEFEN.Shared.Models;

public static class SeverityExtensions
{
    public static ColorPalette.PaletteColor GetColor(this Severity? severity, ColorPalette colorPalette)
    {
        // BLOCKER and HIGH share the error color, while INFO, null and any other value fall back
        // to Base.
        return severity switch
        {
            Severity.BLOCKER or Severity.HIGH => colorPalette.Error,
            Severity.MEDIUM => colorPalette.Warning,
            Severity.LOW => colorPalette.Secondary,
            _ => colorPalette.Base,
        };
    }

    public static string? GetName(this Severity? severity)
    {
        // Unlike GetColor, INFO gets its own label here; null or any unlisted value yields null.
        return severity switch
        {
            Severity.BLOCKER or Severity.HIGH => "ÉLÉVÉE",
            Severity.MEDIUM => "MOYENNE",
            Severity.LOW => "FAIBLE",
            Severity.INFO => "INFO",
            _ => null,
        };
    }
}
