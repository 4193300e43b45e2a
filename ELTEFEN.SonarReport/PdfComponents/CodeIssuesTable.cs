/*
 * Renders the PDF table of code issues, one block per source file. All issues in
 * request.CodeIssues are flattened and grouped by component. The groups are ordered by their
 * highest severity, then by file name. Each issue gets its own row. The file name, and the project
 * name when there are several projects, span all rows of the file's block. Rule cells link to the
 * matching section that RulesTable creates, and shading alternates per file rather than per issue.
 */
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SonarReport.PdfComponents;

class CodeIssuesTable(DocumentRequest request) : IComponent
{
    readonly record struct FileGroup(string FileName, Issue[] Issues)
    {
        /// <summary>
        /// This is the sort key that puts the worst file first. Groups built by GroupBy always hold
        /// at least one issue, so Max never runs on an empty array.
        /// </summary>
        public Severity? Severity => Issues.Max(i => i.GetSeverity());
    }

    public void Compose(IContainer container)
    {
        FileGroup[] fileGroups = request.CodeIssues
            .SelectMany(kvp => kvp.Value)
            .GroupBy(i => i.Component)
            .Select(g => new FileGroup(GetFileName(g.Key), g.ToArray()))
            .OrderByDescending(g => g.Severity)
            .ThenBy(g => g.FileName)
            .ToArray();

        container.Element(request.ColorPalette.TableStyle).DefaultTextStyle(s => s.FontSize(10)).Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(130); // Fichier
                columns.ConstantColumn(110); // Règle
                columns.RelativeColumn();    // Description
                // The same Projects.Count > 1 test guards the column, the header cell and the body
                // cells, so the cell count per row stays consistent.
                if (request.Projects.Count > 1)
                    columns.ConstantColumn(80); // Projet
            });

            table.Header(header =>
            {
                header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Fichier");
                header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Règle");
                header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Description");
                if (request.Projects.Count > 1)
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Projet");
            });

            var alt = false;
            // Rows are set explicitly because the spanning cells need fixed positions. For
            // example, a file with 3 issues fills rows 1 to 3, and the next file starts at row 4.
            uint row = 1;
            foreach (var fileGroup in fileGroups)
            {
                uint rowspan = (uint)fileGroup.Issues.Length;
                table.Cell().Row(row).Column(1).RowSpan(rowspan)
                    .Element(AltCellStyle).Text(fileGroup.FileName);

                if (request.Projects.Count > 1)
                    table.Cell().Row(row).Column(4).RowSpan(rowspan)
                        .Element(AltCellStyle).Text(request.Projects[fileGroup.Issues[0].Project]);

                foreach (var issue in fileGroup.Issues)
                {
                    table.Cell().Row(row).Column(2)
                        .Element(AltCellStyle).SectionLink(issue.Rule)
                        .AlignCenter().Text(issue.Rule).FontColor(issue.GetSeverity().GetColor(request.ColorPalette).Background);
                    table.Cell().Row(row).Column(3).Element(AltCellStyle).Text(issue.Message);
                    row++;
                }

                // Toggled once per file group, so every row of a file shares one shading.
                alt = !alt;
            }

            // The local function reads alt when it is called, so each cell gets the shading in
            // effect at that moment.
            IContainer AltCellStyle(IContainer container) =>
                (alt ? container.Background(ColorPalette.AltRowColor) : container).Element(ColorPalette.CellStyle);
        });
    }

    /// <summary>
    /// For example, "proj:src/Foo/Bar.cs" becomes "src/Foo/Bar.cs" and then "Bar.cs". If there is
    /// no ':' or slash, LastIndexOf returns -1, and +1 keeps the whole string.
    /// </summary>
    static string GetFileName(string component)
    {
        var relative = component[(component.LastIndexOf(':') + 1)..];
        return relative[(relative.LastIndexOfAny(['/', '\\']) + 1)..];
    }
}
