/*
 * Holds the report's colour scheme and turns it into reusable QuestPDF container styles. Each
 * entry pairs a background with a foreground and an optional subtle tint. Header and table styles
 * read the Primary entry, so a different palette restyles them, while cell borders and the
 * alternate row colour stay fixed greys.
 */
using QuestPDF.Fluent;

using QuestPDF.Helpers;

using QuestPDF.Infrastructure;



namespace ELTEFEN.Shared;



public class ColorPalette {

    /// <summary>
    /// Subtle is null unless it is set. Primary, Success, Warning, Error and Info set it, and
    /// callers fall back to another colour with ?? when it is missing.
    /// </summary>
    public readonly record struct PaletteColor(string Background, string Foreground, string? Subtle = null);



    /// <summary>

    /// Base color palette for the document, used primarily for backgrounds and default styles

    /// </summary>

    public PaletteColor Primary { get; init; } = new() { Background = "#8b8bae", Foreground = "#FFFFFF", Subtle = "#E7E7EE" };



    /// <summary>

    /// Secondary accent color for headers and emphasis

    /// </summary>

    public PaletteColor Secondary { get; init; } = new() { Background = "#1a5e63", Foreground = "#FFFFFF" };



    /// <summary>

    /// Color of the 'success' status (e.g. "Done" instead of "Planned", etc.)

    /// </summary>

    public PaletteColor Success { get; init; } = new() { Background = "#6a9d68", Foreground = "#FFFFFF", Subtle = "#e1ebe0" };



    /// <summary>

    /// Color of the 'warning' status with caution colors (yellow/amber)

    /// </summary>

    public PaletteColor Warning { get; init; } = new() { Background = "#988c4e", Foreground = "#FFFFFF", Subtle = "#eae8db" };



    /// <summary>

    /// Color of the 'error' status with danger colors (red)

    /// </summary>

    public PaletteColor Error { get; init; } = new() { Background = "#ad6a6c", Foreground = "#FFFFFF", Subtle = "#eee1e1" };



    /// <summary>

    /// Color for informational status

    /// </summary>

    public PaletteColor Info { get; init; } = new() { Background = "#5c8a9e", Foreground = "#FFFFFF", Subtle = "#dee7eb" };



    /// <summary>

    /// Neutral background color, for style variations (e.g. alternate rows)

    /// </summary>

    public PaletteColor Base { get; init; } = new() { Background = "#e8e8ef", Foreground = "#000000" };



    /// <summary>

    /// Default background for normal text

    /// </summary>

    public PaletteColor Surface { get; init; } = new() { Background = "#FFFFFF", Foreground = "#000000" };



    /// <summary>
    /// Fills the cell with Primary.Background and draws the border in the same colour, so the
    /// border blends into the fill. Text is bold in Primary.Foreground, padded 10 points left and
    /// right and 5 above and below.
    /// </summary>
    public IContainer HeaderStyle(IContainer container) => container

        .Background(Primary.Background)

        .Border(1, Primary.Background)

        .PaddingHorizontal(10)

        .PaddingVertical(5)

        .DefaultTextStyle(t => t

            .Bold()

            .FontColor(Primary.Foreground));



    /// <summary>
    /// Surface.Foreground at half opacity, for de-emphasised text on the default background.
    /// </summary>
    public Color Muted => Color.FromHex(Surface.Foreground).WithAlpha(0.5f);



    // Style pour les cellules de données

    public static IContainer CellStyle(IContainer container) => container

        .Border(1, Colors.Grey.Lighten2)

        .PaddingHorizontal(10)

        .PaddingVertical(5);



    // Style pour les tableaux

    public IContainer TableStyle(IContainer container) => container

        .Border(1, Primary.Background)

        .CornerRadius(5);



    /// <summary>
    /// Static, so it reads no palette entry and stays the same grey whatever palette is used.
    /// </summary>
    public static Color AltRowColor => Colors.Grey.Lighten4;

}
