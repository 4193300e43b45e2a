/*
 * QuestPDF component that draws a centred card with an SVG icon beside a message, tinted with the
 * palette's Success colours. The icon is built once per instance from inline markup, and Compose
 * lays out the card around it.
 */
using ELTEFEN.Shared.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.Shared.Services;

public class SuccessCard(string message, Models.ColorPalette colorPalette) : IComponent
{
    /// <summary>
    /// Success.Background is inserted into the stroke attribute when the instance is created; the
    /// path has no fill, so only its outline shows.
    /// </summary>
    private readonly SvgImage CheckIcon = SvgImage.FromText($"<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M8.25 12.75 10.5 15l5.25-5.25m4.5.75V5.25a.75.75 0 0 0-.75-.75h-15a.75.75 0 0 0-.75.75v5.25c0 9 8.25 11.25 8.25 11.25s8.25-2.25 8.25-11.25\" fill=\"none\" stroke=\"{colorPalette.Success.Background}\"></path></svg>");

    public void Compose(IContainer container)
    {
        container
            .AlignCenter()
            .Width(450)
            .PaddingBottom(15)
            .Column(card =>
            {
                // The card fill uses Success.Subtle and falls back to the Surface background when
                // Subtle is null.
                card.Item()
                    .Background(colorPalette.Success.Subtle ?? colorPalette.Surface.Background)
                    .CornerRadius(5)
                    .PaddingVertical(25)
                    .AlignMiddle()
                    .AlignCenter()
                    .Row(content =>
                    {
                        content.Spacing(5);
                        // Widths are fixed: 30 for the icon, plus 5 of spacing, plus 350 for the
                        // text, gives 385, which fits inside the 450-wide card.
                        content.ConstantItem(30).AlignMiddle().Svg(CheckIcon).FitWidth();
                        content.ConstantItem(350)
                            .AlignMiddle()
                            .Text(message);
                    });
            });
    }
}
