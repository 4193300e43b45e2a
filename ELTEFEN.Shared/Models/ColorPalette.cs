/*
 * Holds the colour pairs used to style generated PDFs and offers QuestPDF container helpers that
 * apply them. HeaderStyle and TableStyle read this instance's Primary colours, while CellStyle and
 * AltRowColor are static fixed greys that ignore the palette.
 */
using QuestPDF.Infrastructure;
using QuestPDF.Helpers;
using QuestPDF.Fluent;

namespace ELTEFEN.Shared.Models;

public class ColorPalette
{
    /// <summary>
    /// Background and Foreground are hex strings passed directly to QuestPDF; Subtle is optional,
    /// and callers fall back to another colour when it is null.
    /// </summary>
    public readonly record struct PaletteColor(string Background, string Foreground, string? Subtle = null);

    public PaletteColor Primary { get; init; } = new("#8b8bae", "#FFFFFF", "#E7E7EE");
    public PaletteColor Secondary { get; init; } = new("#1a5e63", "#FFFFFF");
    public PaletteColor Success { get; init; } = new("#6a9d68", "#FFFFFF", "#e1ebe0");
    public PaletteColor Warning { get; init; } = new("#988c4e", "#FFFFFF", "#eae8db");
    public PaletteColor Error { get; init; } = new("#ad6a6c", "#FFFFFF", "#eee1e1");
    public PaletteColor Info { get; init; } = new("#5c8a9e", "#FFFFFF", "#dee7eb");
    public PaletteColor Base { get; init; } = new("#e8e8ef", "#000000");
    public PaletteColor Surface { get; init; } = new("#FFFFFF", "#000000");

    /// <summary>
    /// Derived from Surface.Foreground at half opacity, so it follows whatever Surface is set to.
    /// </summary>
    public Color Muted => Color.FromHex(Surface.Foreground).WithAlpha(.5f);

    /// <summary>
    /// The border uses the same colour as the fill, so it does not show as a separate line; the
    /// text colour is set as a default so that text inside inherits it.
    /// </summary>
    public IContainer HeaderStyle(IContainer container) =>
        container
            .Background(Primary.Background)
            .Border(1, Primary.Background)
            .PaddingHorizontal(10)
            .PaddingVertical(5)
            .DefaultTextStyle(t => t.Bold().FontColor(Primary.Foreground));

    public static Color AltRowColor => Colors.Grey.Lighten4;

    public static IContainer CellStyle(IContainer container) =>
        container
            .Border(1, Colors.Grey.Lighten2)
            .PaddingHorizontal(10)
            .PaddingVertical(5);

    public IContainer TableStyle(IContainer container) =>
        container
            .Border(1, Primary.Background)
            .CornerRadius(5);
}
