/*
 * Renders the rule reference as one table per language, stacked with 10-point spacing. Each row
 * shows a rule's key, name and severity, with the severity text colored from the palette. The key
 * cell is a named section that issue links in CodeIssuesTable jump to.
 */
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SonarReport.PdfComponents;

internal class RulesTable(DocumentRequest request) : IComponent
{
    public void Compose(IContainer container)
    {
        container.Column(col =>
        {
            col.Spacing(10);

            // GroupBy keeps languages in the order they first appear in request.Rules, and keeps
            // rule order within each group.
            foreach (var group in request.Rules.GroupBy(r => r.LangName))
            {
                ComposeGroup(col.Item(), group.Key, group);
            }
        });
    }

    void ComposeGroup(IContainer container, string language, IEnumerable<Rule> rules)
    {
        container.Element(request.ColorPalette.TableStyle).DefaultTextStyle(s => s.FontSize(10)).Table(table =>
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(110); // Id
                columns.RelativeColumn();    // Nom
                columns.ConstantColumn(70);  // Sévérité
            });

            table.Header(header =>
            {
                // The title spans the Id and Name columns, so together with the severity cell the
                // header fills all three columns.
                header.Cell().ColumnSpan(2).Element(request.ColorPalette.HeaderStyle).Text($"Qualité du code {language}");
                header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Sévérité");
            });

            var alt = false;
            foreach (var r in rules)
            {
                var severity = r.GetSeverity();
                // The section name is the rule key, matching the SectionLink(issue.Rule) calls in
                // the issues table.
                table.Cell().Section(r.Key).Element(AltCellStyle).AlignCenter().Text(r.Key);
                table.Cell().Element(AltCellStyle).Text(r.Name);
                table.Cell().Element(AltCellStyle).AlignCenter().Text(severity.GetName())
                    .FontColor(severity.GetColor(request.ColorPalette).Background);
                alt = !alt;
            }

            // alt is declared inside ComposeGroup, so shading restarts unshaded for each language
            // table.
            IContainer AltCellStyle(IContainer container) =>
                (alt ? container.Background(ColorPalette.AltRowColor) : container).Element(ColorPalette.CellStyle);
        });
    }
}
