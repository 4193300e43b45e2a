using ELTEFEN.Shared.Models;

namespace ELTEFEN.SonarReport.Extensions;

internal static class SeverityExtensions
{
    public static ColorPalette.PaletteColor GetColor(this Severity? severity, ColorPalette colorPalette)
    {
        return severity switch
        {
            Severity.Blocker or Severity.High => colorPalette.Error,
            Severity.Medium => colorPalette.Warning,
            Severity.Low => colorPalette.Secondary,
            _ => colorPalette.Base,
        };
    }

    public static string? GetName(this Severity? severity)
    {
        return severity switch
        {
            Severity.Blocker or Severity.High => "ÉLÉVÉE",
            Severity.Medium => "MOYENNE",
            Severity.Low => "FAIBLE",
            Severity.Info => "INFO",
            _ => null,
        };
    }
}
