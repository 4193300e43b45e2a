/*
 * Renders one dependency of a DocumentRequest as a named PDF section. The section holds a title
 * and a three-column table with one row per CVE from the request's DependencyIssues. Each row
 * shows the linked CVE reference with an optional false-positive mark, the severity in its palette
 * colour, and the comment after any note box. Row backgrounds alternate.
 */
using ELTEFEN.SbomReport.Models;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using ELTEFEN.Shared;

namespace ELTEFEN.SbomReport.PdfComponents;

internal class DependencyDetailSection(DocumentRequest request, string dependency) : IComponent
{
    private DocumentRequest request = request;

    private string dependency = dependency;

    /// <summary>
    /// A field initializer that reads the primary-constructor request, so the icon's stroke takes
    /// the palette's info colour. It is built once per section.
    /// </summary>
    private readonly SvgImage NoteIcon = SvgImage.FromText($"<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" d=\"M9 9h6m-6 3h6m-6 3h3m8.1825-.0009H15v5.1825m-.3103.0684H4.5a.75.75 0 0 1-.75-.75v-15a.75.75 0 0 1 .75-.75h15a.75.75 0 0 1 .75.75v10.1897a.75.75 0 0 1-.2194.5297l-4.8112 4.8112a.75.75 0 0 1-.5297.2194\" fill=\"none\" stroke=\"{request.ColorPalette.Info.Background}\"></path></svg>");

    public void Compose(IContainer container)
    {
        // EnsureSpace(100) starts a new page when less than 100 points remain, so the title is not
        // left alone at a page bottom.
        container.Section(dependency).EnsureSpace(100).Column(column =>
        {
            column.Spacing(10);
            column.Item().Text(dependency).Bold().FontSize(16);
            column.Item().Element(request.ColorPalette.TableStyle).DefaultTextStyle(s => s.FontSize(10)).Table(table =>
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
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("CVE");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Sévérité");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Commentaire");
                });
                
                // Flipped after each row so all three cells of a row share one background: rows 1
                // and 3 are plain, row 2 is shaded.
                var alt = false;

                // The dictionary indexer throws if the dependency has no entry, so the caller must
                // pass a key present in DependencyIssues.
                foreach (var issue in request.DependencyIssues[dependency])
                {
                    table.Cell()
                        .Element(container => (alt
                                ? container.Background(ColorPalette.AltRowColor)
                                : container
                            ).Element(ColorPalette.CellStyle), "AltCellStyle")
                        .Column(col =>
                    {
                        col.Spacing(5);
                        col
                            .Item()
                            .Hyperlink("https://web.nvd.nist.gov/view/vuln/detail?vulnId=" + issue.Reference)
                            .Text(issue.Reference)
                            .FontColor(request.ColorPalette.Info.Background)
                            .Underline(true);

                        // False positives stay in the table but get a muted label under the link.
                        if (issue.FalsePositive)
                        {
                            col.Item().Text("FAUX-POSITIF").FontColor(request.ColorPalette.Muted);
                        }
                    });
                    
                    var severity = issue.Severity;

                    table.Cell().Element(container => (alt
                                ? container.Background(ColorPalette.AltRowColor)
                                : container
                            ).Element(ColorPalette.CellStyle), "AltCellStyle")
                        .AlignCenter()
                        .Text(severity.GetName())
                        .FontColor(severity.GetColor(request.ColorPalette).Background);
                    
                    table.Cell().Element(container => (alt
                                ? container.Background(ColorPalette.AltRowColor)
                                : container
                            ).Element(ColorPalette.CellStyle), "AltCellStyle")
                        .Column(col =>
                    {
                        col.Spacing(10);

                        // Null, empty or whitespace-only notes are skipped, leaving only the
                        // comment.
                        if (!string.IsNullOrWhiteSpace(issue.Notes))
                        {
                            col.Item()
                                .CornerRadius(5)
                                .Background(request.ColorPalette.Info.Subtle ?? request.ColorPalette.Surface.Background)
                                .Padding(5)
                                .Row(content =>
                                {
                                    content.Spacing(5);

                                    // The icon is 12 points wide and scaled to fit that width; the
                                    // note text fills the rest of the row.
                                    content
                                        .ConstantItem(12)
                                        .AlignMiddle()
                                        .Svg(NoteIcon)
                                        .FitWidth();
                                    
                                    content
                                        .RelativeItem()
                                        .AlignMiddle()
                                        .Text(issue.Notes);
                                });
                        }

                        col.Item().Text(issue.ReferenceComment);
                    });

                    alt = !alt;
                }
            });
        });
    }
}
