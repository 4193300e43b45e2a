/*
 * Draws a centred notice card with a check icon beside a message, tinted with the palette's
 * Success colours. It implements IComponent, so it is placed with QuestPDF's Component call.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;



namespace ELTEFEN.Shared;



/// <summary>
/// The icon's stroke colour is written into the SVG text when the instance is created, so the icon
/// follows the palette passed to the constructor.
/// </summary>
public class SuccessCard(string message, ColorPalette colorPalette) : IComponent {

    /// <summary>

    /// Check icon as SVG (from Heroicons - https://heroicons.com/line/check-round)

    /// </summary>

    private readonly SvgImage CheckIcon =

        SvgImage.FromText(@$"<svg xmlns=""http://www.w3.org/2000/svg"" xmlns:xlink=""http://www.w3.org/1999/xlink"" viewBox=""0 0 24 24""><path stroke-linecap=""round"" stroke-linejoin=""round"" d=""M8.25 12.75 10.5 15l5.25-5.25m4.5.75V5.25a.75.75 0 0 0-.75-.75h-15a.75.75 0 0 0-.75.75v5.25c0 9 8.25 11.25 8.25 11.25s8.25-2.25 8.25-11.25"" fill=""none"" stroke=""{colorPalette.Success.Background}""></path></svg>");



    /// <summary>
    /// The card is 450 wide. Its row holds a 30-wide icon, 5 of spacing and a 350-wide message, 385
    /// in all, centred inside the card.
    /// </summary>
    public void Compose(IContainer container) {

        container

            .AlignCenter()

            .Width(450)

            .PaddingBottom(15)

            .Column(card => {

                

                // Falls back to the plain surface background when Success has no subtle tint.
                card.Item()

                    .Background(colorPalette.Success.Subtle ?? colorPalette.Surface.Background)

                    .CornerRadius(5)

                    .PaddingVertical(25)

                    .AlignMiddle()

                    .AlignCenter()

                    .Row(content => {

                        content.Spacing(5);

                        content.ConstantItem(30)

                            .AlignMiddle()

                            .Svg(CheckIcon)

                            .FitWidth();



                        content.ConstantItem(350)

                            .AlignMiddle()

                            .Text(message);

                    });

            });

    }

}
