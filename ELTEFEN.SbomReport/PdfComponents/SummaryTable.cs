/*
 * Renders a PDF summary table of dependency findings with QuestPDF. Compose turns each file's
 * issues into a row holding counts, the highest severity and the projects involved, then sorts the
 * rows from most to least severe. It draws nothing when there are no rows, and draws a success
 * card instead of the table when every issue is a false positive. A project column is added only
 * when the request covers more than one project.
 */
using System.Diagnostics.CodeAnalysis;
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Models;
using ELTEFEN.Shared.Services;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SbomReport.PdfComponents;

internal class SummaryTable(DocumentRequest request) : IComponent
{
    /// <summary>
    /// Aggregates the issues of one file: false positives add to their own count and to the project
    /// set but never raise the severity.
    /// </summary>
    private class DependencyCheckTableRow
    {
        public readonly string Filename;
        public readonly Severity? Severity;
        public readonly int CVECount;
        public readonly int FalsePositiveCount;
        public readonly HashSet<string> Projects;

        public DependencyCheckTableRow(
            string fileName,
            IEnumerable<DependencyCheckIssue> issues)
        {
            Filename = fileName;
            Projects = [];

            foreach (var d in issues)
            {
                if (d.FalsePositive)
                    FalsePositiveCount++;
                else
                    CVECount++;

                Projects.Add(d.Project);

                // Severity keeps the highest impact across real issues. For example, one CVE with
                // HIGH and MEDIUM impacts plus a false positive with CRITICAL gives a CVE count of
                // 1, a false positive count of 1 and severity HIGH. Severity stays null when a
                // file has only false positives.
                if (!d.FalsePositive)
                    // Add severity based on impacts
                    foreach (var impact in d.Impacts)
                        if (Severity is null || impact.Severity > Severity)
                            Severity = impact.Severity;
            }
        }
    }

    public void Compose(IContainer container)
    {
        var rows = request.DependencyIssues
            .Select(g => new DependencyCheckTableRow(g.Key, g.Value))
            .OrderByDescending(r => r.Severity)
            .ToArray();

        if (rows.Length == 0)
            return;

        container
            .Column(column =>
            {
                const int horizontalCell = 80;

                column.Spacing(5);

                // Rows exist here but none holds a real CVE, so only the success card is shown.
                if (rows.Sum(r => r.CVECount) == 0)
                {
                    column.Item().Component(new SuccessCard("L'analyse n'a trouvé aucune vulnérabilité dans les dépendances.", request.ColorPalette));
                    return;
                }

                // The column count defined here, the header cells and the cells added per row must
                // stay equal, or cells shift into the wrong columns.
                void AddColumns(TableColumnsDefinitionDescriptor columns)
                {
                    columns.RelativeColumn(2);
                    columns.ConstantColumn(horizontalCell);
                    columns.ConstantColumn(horizontalCell);
                    if (request.Projects.Count > 1)
                        columns.RelativeColumn();
                }

                void AddHeader(TableCellDescriptor header)
                {
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Dépendence");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Sévérité");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Nb CVE");
                    if (request.Projects.Count > 1)
                        header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Projet(s)");
                }

                column.Item()
                    .Element(request.ColorPalette.TableStyle)
                    .Table(table =>
                    {
                        table.ColumnsDefinition(AddColumns);
                        table.Header(AddHeader);

                        // Flipped after each row; AltCellStyle reads it as each cell is styled, so
                        // all cells of a row share one background.
                        var alt = false;

                        IContainer AltCellStyle(IContainer container)
                        {
                            return (alt ? container.Background(ColorPalette.AltRowColor) : container)
                                .Element(ColorPalette.CellStyle);
                        }

                        foreach (var row in rows)
                        {
                            table.Cell()
                                .Element(AltCellStyle)
                                .Element(c => request.Settings.Overview ? c : c.SectionLink(row.Filename))
                                .Text(row.Filename);

                            table.Cell()
                                .Element(AltCellStyle)
                                .AlignCenter()
                                .Text(row.Severity.GetName())
                                .FontColor(row.Severity.GetColor(request.ColorPalette).Background);

                            table.Cell()
                                .Element(AltCellStyle)
                                .AlignCenter()
                                .Text(text =>
                                {
                                    // False positives follow the CVE count in a muted colour, for
                                    // example "2 (1)*", and the footnote below explains the mark.
                                    text.Span(row.CVECount.ToString());
                                    if (row.FalsePositiveCount > 0)
                                        text.Span($" ({row.FalsePositiveCount})*")
                                            .FontColor(request.ColorPalette.Muted);
                                });

                            if (request.Projects.Count > 1)
                            {
                                table.Cell()
                                    .Element(AltCellStyle)
                                    .Text(string.Join(" - ", row.Projects.Select(p => request.Projects[p])));
                            }

                            alt = !alt;
                        }
                    });

                // The footnote is added only when some row shows a false positive count.
                if (rows.Any(r => r.FalsePositiveCount > 0))
                {
                    column
                        .Item()
                        .AlignRight()
                        .Text("* nombre de faux-positifs")
                        .FontColor(request.ColorPalette.Muted)
                        .FontSize(12);
                }
            });
    }
}
