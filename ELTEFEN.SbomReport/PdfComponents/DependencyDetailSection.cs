/*
 * Renders one affected file of a DocumentRequest as a PDF section: a bold title and a three-column
 * table with one row per issue grouped under that file. Each row shows the issue reference as a
 * link with an optional false-positive label, the highest severity among its impacts in the
 * palette colour, and the comment below an optional note box. The constructor builds the note icon
 * from the request's palette, so the request field is set first. Rows alternate backgrounds
 * through a flag that a local style function reads.
 */
using System.Collections.Immutable;
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Models;
using QuestPDF;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SbomReport.PdfComponents;

internal class DependencyDetailSection : IComponent
{
    private readonly DocumentRequest _request;
    private readonly string _dependency;
    /// <summary>
    /// Built once per section instance in the constructor.
    /// </summary>
    private readonly SvgImage NoteIcon;

    public DependencyDetailSection(DocumentRequest request, string dependency)
    {
        _request = request;
        _dependency = dependency;
        // The stroke colour is interpolated from the palette's info colour, the same colour used
        // for the reference links.
        NoteIcon = SvgImage.FromText($"""
            <svg xmlns="http://www.w3.org/2000/svg" xmlns:xlink="http://www.w3.org/1999/xlink" viewBox="0 0 24 24">
              <path
                stroke-linecap="round"
                stroke-linejoin="round"
                d="M9 9h6m-6 3h6m-6 3h3m8.1825-.0009H15v5.1825m-.3103.0684H4.5a.75.75 0 0 1-.75-.75v-15a.75.75 0 0 1 .75-.75h15a.75.75 0 0 1 .75.75v10.1897a.75.75 0 0 1-.2194.5297l-4.8112 4.8112a.75.75 0 0 1-.5297.2194"
                fill="none"
                stroke="{_request.ColorPalette.Info.Background}" />
            </svg>
            """);
    }

    public void Compose(IContainer container)
    {
        // The section is named after the file. EnsureSpace(100) moves to a new page when less than
        // 100 points remain, so the title is not left alone at a page bottom.
        container.Section(_dependency).EnsureSpace(100).Column(column =>
        {
            column.Spacing(10);
            column.Item().Text(_dependency).FontSize(16).Bold();

            column.Item().Element(_request.ColorPalette.TableStyle).DefaultTextStyle(s => s.FontSize(10)).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    // Reference and severity get fixed widths of 100 and 70 points; the comment
                    // column takes the remaining width.
                    columns.ConstantColumn(100);
                    columns.ConstantColumn(70);
                    columns.RelativeColumn();
                });

                // Header cells repeat on each page the table spans.
                table.Header(header =>
                {
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("CVE");
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).AlignCenter().Text("Sévérité");
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("Commentaire");
                });

                // Captured by AltCellStyle and flipped after each row, so all three cells of a row
                // share one background: rows 1 and 3 are plain, row 2 is shaded.
                bool alt = false;

                IContainer AltCellStyle(IContainer container)
                {
                    return (alt ? container.Background(ColorPalette.AltRowColor) : container)
                        .Element(ColorPalette.CellStyle);
                }

                // The indexer throws if the file has no entry, so the caller must pass a key taken
                // from DependencyIssues.
                foreach (DependencyCheckIssue issue in _request.DependencyIssues[_dependency])
                {
                    table.Cell().Element(AltCellStyle).Column(col =>
                    {
                        col.Spacing(5);
                        col.Item()
                            .Hyperlink($"https://web.nvd.nist.gov/view/vuln/detail?vulnId={issue.Reference}")
                            .Text(issue.Reference)
                            .FontColor(_request.ColorPalette.Info.Background).Underline();

                        // False positives stay in the table but get a muted label under the link.
                        if (issue.FalsePositive)
                            col.Item().Text("FAUX-POSITIF")
                                .FontColor(_request.ColorPalette.Muted);
                    });

                    // Picks the impact with the highest Severity, the first one on ties. When
                    // Impacts is empty and MaxBy returns null, severity stays null and is passed
                    // as such to GetName and GetColor.
                    Severity? severity = issue.Impacts.MaxBy(i => i.Severity)?.Severity;

                    table.Cell().Element(AltCellStyle).AlignCenter().Text(severity.GetName()).FontColor(severity.GetColor(_request.ColorPalette).Background);
                    table.Cell().Element(AltCellStyle).Column(col =>
                    {
                        col.Spacing(10);
                        // Null, empty or whitespace-only notes are skipped, leaving only the
                        // comment.
                        if (!string.IsNullOrWhiteSpace(issue.Notes))
                        {
                            col.Item()
                                .CornerRadius(5)
                                .Background(_request.ColorPalette.Info.Subtle ?? _request.ColorPalette.Surface.Background)
                                .Padding(5)
                                .Row(content =>
                                {
                                    content.Spacing(5);
                                    // The icon is 12 points wide and scaled to fit that width; the
                                    // note text fills the rest of the row.
                                    content.ConstantItem(12).AlignMiddle().Svg(NoteIcon).FitWidth();
                                    content.RelativeItem().AlignMiddle().Text(issue.Notes);
                                });
                        }

                        col.Item().Text(issue.ReferenceComment);
                    });

                    // Must run after all three cells are added, or a row's cells would differ in
                    // background.
                    alt = !alt;
                }
            });
        });
    }
}
