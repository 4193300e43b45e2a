/*
 * Turns the request's issues, grouped by file, into one row per file. It then renders either a
 * success card, when no real vulnerability exists, or a table sorted by worst severity. A row
 * shows the real and dismissed counts and the projects involved. The projects column appears only
 * when the request covers more than one project. A footnote explaining the starred counts appears
 * when any row has a dismissed issue.
 */
using ELTEFEN.Shared;
using ELTEFEN.SbomReport.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SbomReport.PdfComponents;

/// <summary>
/// Component de la tableau de résumé.
/// </summary>
/// <param name="request">Request contenant les informations du document.</param>
internal class SummaryTable(DocumentRequest request) : IComponent
{
    /// <summary>
    /// Aggregates one file's issues in a single pass. Its fields are set only in the constructor.
    /// </summary>
    private class DependencyCheckTableRow
    {
        public readonly string Filename;
        public readonly Severity? Severity;
        public readonly int CVECount;
        public readonly int FalsePositiveCount;
        public readonly HashSet<string> Projects;

        public DependencyCheckTableRow(string fileName, IEnumerable<DependencyCheckIssue> issues)
        {
            Filename = fileName;
            Projects = [];

            foreach (var issue in issues)
            {
                if (issue.FalsePositive)
                    FalsePositiveCount++;
                else
                    CVECount++;

                Projects.Add(issue.Project);

                // Severity keeps the highest severity among real issues. The first real issue sets
                // it, and a later issue that is equal or lower is skipped. If a file has real
                // issues of levels A below B, in any order, B remains. Severity stays null when
                // every issue is a false positive.
                if (issue.FalsePositive || (Severity.HasValue && (issue.Severity <= Severity.Value)))
                    continue;

                Severity = issue.Severity;
            }
        }
    }

    /// <inheritdoc />
    public void Compose(IContainer container)
    {
        // Rows without a severity, which hold only false positives, sort last because null
        // compares below any value.
        var rows = request.DependencyIssues
            .Select(g => new DependencyCheckTableRow(g.Key, g.Value))
            .OrderByDescending(r => r.Severity)
            .ToArray();

        container.Column(column =>
        {
            column.Spacing(5);

            // Only real vulnerabilities count here. A report whose issues are all dismissed still
            // shows the success card, and return skips the table and the footnote.
            if (rows.Sum(r => r.CVECount) == 0)
            {
                column.Item().PaddingTop(50).Component(new SuccessCard("L'analyse n'a trouvé aucune vulnérabilité dans les dépendances.", request.ColorPalette));
                return;
            }

            column.Item().Element(request.ColorPalette.TableStyle).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn(2);

                    columns.ConstantColumn(80);
                    columns.ConstantColumn(80);

                    // The same project-count test guards the header cell and the row cell below.
                    // If the three checks disagree, cells shift into the wrong columns.
                    if (request.Projects.Length > 1)
                    {
                        columns.RelativeColumn(1);
                    }
                });

                table.Header(header =>
                {
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Dépendence");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Sévérité");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Nb CVE");

                    if (request.Projects.Length > 1)
                    {
                        header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Projet(s)");
                    }
                });

                bool alt = false;
                foreach (var row in rows)
                {
                    // Links the file name to the section named after the same file name.
                    table.Cell().Element(AltCellStyle).Element(c => c.SectionLink(row.Filename)).Text(row.Filename);
                    table.Cell().Element(AltCellStyle).AlignCenter().Text(row.Severity.GetName()).FontColor(row.Severity.GetColor(request.ColorPalette).Background);

                    table.Cell().Element(AltCellStyle).AlignCenter().Text(text =>
                    {
                        text.Span(row.CVECount.ToString());

                        // For example, 3 real and 1 dismissed issue displays as "3 (1)*", which
                        // matches the footnote.
                        if (row.FalsePositiveCount > 0)
                            text.Span($" ({row.FalsePositiveCount})*").FontColor(request.ColorPalette.Muted);
                    });

                    if (request.Projects.Length > 1)
                    {
                        table.Cell().Element(AltCellStyle).Text(string.Join(" - ", row.Projects));
                    }

                    // The flag flips after all of this row's cells are styled, so the next row
                    // gets the other shading.
                    alt = !alt;

                    IContainer AltCellStyle(IContainer container)
                    {
                        return (alt
                        ? container.Background(ColorPalette.AltRowColor)
                        : container).Element(ColorPalette.CellStyle);
                    }
                }
            });

            if (rows.Any(r => r.FalsePositiveCount > 0))
            {
                column.Item().AlignRight().Text("* nombre de faux-positifs").FontColor(request.ColorPalette.Muted).FontSize(12);
            }
        });
    }
}
