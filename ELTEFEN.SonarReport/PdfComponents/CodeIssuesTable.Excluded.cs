using System.Linq;
using ELTEFEN.Shared;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SonarReport.PdfComponents;

/// <summary>
/// Renders the issue table of a report. It groups issues by component and orders the groups by
/// worst severity, then by file name. Each group becomes a block of rows in which the file cell,
/// and the project cell when there are several projects, span all of that file's issue rows. Row
/// shading alternates per file, not per row.
/// </summary>
internal class CodeIssuesTable : IComponent
{
    private readonly DocumentRequest _request;

    public CodeIssuesTable(DocumentRequest request) => _request = request;

    public void Compose(IContainer container)
    {
        // Flattens the per-key issue collections and groups them by full component key. Files with
        // the same name in different folders therefore stay separate groups.
        FileGroup[] fileGroups = _request.CodeIssues
                                              .SelectMany(kvp => kvp.Value)
                                              .GroupBy(i => i.Component)
                                              .Select(g => new FileGroup(GetFileName(g.Key), g.ToArray()))
                                              .OrderByDescending(g => g.Severity)
                                              .ThenBy(g => g.FileName)
                                              .ToArray();

        container.Element(_request.ColorPalette.TableStyle).Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(130);
                columns.ConstantColumn(110);
                columns.RelativeColumn();

                // The project column exists only when the request covers several projects. The
                // header and the body cells below check the same condition.
                if (_request.Projects.Count > 1)
                    columns.ConstantColumn(80);
            });

            table.Header(header =>
            {
                header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("Fichier");
                header.Cell().AlignCenter().Element(_request.ColorPalette.HeaderStyle).Text("Règle");
                header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("Description");

                if (_request.Projects.Count > 1)
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("Projet");
            });

            // Toggled once per file group, so every row of one file shares the same shade.
            var alt = false;
            // Table rows are 1-based and placed explicitly, because spanning cells leave gaps that
            // automatic placement would fill wrongly.
            uint row = 1;

            IContainer AltCellStyle(IContainer container) => (alt ? container.Background(ColorPalette.AltRowColor) : container).Element(ColorPalette.CellStyle);

            foreach (FileGroup gr in fileGroups)
            {
                var count = (uint)gr.Issues.Length;
                // Row stays at the group's first row here. The inner loop then advances it once
                // per issue, under this spanned cell.
                table.Cell().Row(row).Column(1).RowSpan(count).Element(AltCellStyle).Text(gr.FileName);

                if (_request.Projects.Count > 1)
                    table.Cell().Row(row).Column(4).RowSpan(count).Element(AltCellStyle).Text(_request.Projects[gr.Issues[0].Project]);

                foreach (Issue issue in gr.Issues)
                {
                    // The rule key links to the document section of the same name and is colored
                    // with its severity's background color.
                    table.Cell().Row(row).Column(2).Element(AltCellStyle).SectionLink(issue.Rule).AlignCenter().Text(issue.Rule).FontColor(issue.GetSeverity().GetColor(_request.ColorPalette).Background);
                    table.Cell().Row(row).Column(3).Element(AltCellStyle).Text(issue.Message);
                    row++;
                }

                alt = !alt;
            }
        });
    }

    private readonly record struct FileGroup(string FileName, Issue[] Issues)
    {
        /// <summary>
        /// Max skips null severities, so the result is null only when every issue lacks one.
        /// Descending order then puts such groups last.
        /// </summary>
        public Severity? Severity => Issues.Max(i => i.GetSeverity());
    }

    /// <summary>
    /// Takes the part after the last ':' and then after the last slash or backslash. For example,
    /// "proj:src/app/Foo.cs" becomes "src/app/Foo.cs" and then "Foo.cs". Without a ':', LastIndexOf
    /// returns -1, so the whole string is kept.
    /// </summary>
    private static string GetFileName(string component)
    {
        var name = component[(component.LastIndexOf(':') + 1)..];

        return name[(name.LastIndexOfAny(['/', '\\']) + 1)..];
    }
}
