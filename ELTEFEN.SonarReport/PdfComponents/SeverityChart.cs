/*
 * Renders a horizontal bar chart as a QuestPDF component, with one row for each entry in the
 * request's SeverityGroups, in enumeration order. Each row shows the severity label tinted with
 * its palette color, a bar scaled against the largest count, and the count itself. Labels and
 * colors come from the SeverityExtensions mappings.
 */
using ELTEFEN.Shared.Models;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Linq;

namespace ELTEFEN.SonarReport.PdfComponents;

internal class SeverityChart(DocumentRequest request) : IComponent
{
    private const float BarHeight = 14f;
    private const float LabelWidth = 90f;
    private const float CountWidth = 40f;

    public void Compose(IContainer container)
    {
        // The largest count sets the length of a full bar, and every other bar is scaled against
        // it.
        int maxCount = request.SeverityGroups.Values.Max();

        container.Column(column =>
        {
            column.Spacing(8);

            foreach (var group in request.SeverityGroups)
            {
                // The key is cast to a nullable Severity because the extension methods take
                // Severity?.
                var severity = (Severity?)group.Key;
                var severityPalette = severity.GetColor(request.ColorPalette);

                column.Item()
                    .Height(18)
                    .Row(row =>
                    {
                        row.ConstantItem(LabelWidth)
                            .AlignMiddle()
                            .Text(severity.GetName())
                            .Bold()
                            .FontColor(severityPalette.Background);

                        row.RelativeItem(1)
                            .AlignMiddle()
                            .Height(BarHeight)
                            .Border(1)
                            .BorderColor(Colors.Grey.Lighten2)
                            .CornerRadius(3)
                            .Background(ColorPalette.AltRowColor)
                            .Row(bar =>
                            {
                                // The filled part and the spacer are relative weights, so the fill
                                // is value divided by max: with max 10 and value 4 the weights are
                                // 4 and 6, which fills 40% of the track.
                                bar.RelativeItem(group.Value)
                                    .CornerRadius(3)
                                    .Background(severityPalette.Background);

                                // The largest group gets no spacer and fills the whole track, so
                                // no zero-weight item is added.
                                if (maxCount > group.Value)
                                {
                                    bar.RelativeItem(maxCount - group.Value);
                                }
                            });

                        row.ConstantItem(CountWidth)
                            .AlignMiddle()
                            .AlignRight()
                            .Text(group.Value.ToString())
                            .Bold();
                    });
            }
        });
    }
}
