/*
 * Draws a horizontal bar for each severity group, with a coloured label, a grey track and the
 * count on the right. Every bar is scaled against the largest count, so the largest group fills
 * its track.
 */
using System.Linq;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SonarReport.PdfComponents;

class SeverityChart(DocumentRequest request) : IComponent
{
    private const float BarHeight = 14f;
    private const float LabelWidth = 90f;
    private const float CountWidth = 40f;

    public void Compose(IContainer container)
    {
        // Enumerable.Max throws on an empty sequence, so SeverityGroups must contain at least one
        // entry.
        int maxCount = request.SeverityGroups.Values.Max();

        container
        .Column(column =>
        {
            column.Spacing(8);

            foreach (var group in request.SeverityGroups)
            {
                Severity? severity = group.Key;


                column.Item()
                .Height(18)
                .Row(row =>
                {
                    // Label
                    row
                    .ConstantItem(LabelWidth)
                    .AlignMiddle()
                    .Text(severity.GetName())
                    .FontColor(severity.GetColor(request.ColorPalette).Background)
                    .Bold();

                    // Bar container (fixed track)
                    row.RelativeItem().AlignMiddle()
                    .Height(BarHeight)
                    .Border(1)
                    .BorderColor(Colors.Grey.Lighten2)
                    .CornerRadius(3)
                    .Background(ColorPalette.AltRowColor)
                    // Filled bar
                    .Row(bar =>
                    {
                        // The fill and the spacer share the track by relative weight. For example,
                        // with maxCount 12 and a value of 3, the weights are 3 and 9, so the bar
                        // fills a quarter of the track.
                        bar.RelativeItem(group.Value)
                        .Background(severity.GetColor(request.ColorPalette).Background)
                        .CornerRadius(3);

                        // The largest group gets no spacer, so its fill takes the whole track.
                        if (maxCount > group.Value)
                        {
                            bar.RelativeItem(maxCount - group.Value);
                        }
                    });
                    // Count
                    row
                    .ConstantItem(CountWidth)
                    .AlignMiddle()
                    .AlignRight()
                    .Text(group.Value.ToString())
                    .Bold();
                });
            }
        });
    }
}
