/*
 * Renders the rules as one table per language. Each table shows each rule's key, name and severity
 * colour, and rows alternate in background. Compose groups the rules from the request, and
 * ComposeGroup draws one table for each group. Styles come from the request's palette, except the
 * cell style and alternate row colour, which come from ColorPalette statically.
 */
using System.Collections.Generic;
using System.Linq;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SonarReport.PdfComponents;

class RulesTable(DocumentRequest request) : IComponent
{
    public void Compose(IContainer container)
    {
        container
        .Column(col =>
        {
            col.Spacing(10);
            // GroupBy keeps the order in which each language first appears, and keeps the rules'
            // order within each group, so the tables follow the input sequence.
            foreach (var grp in request.Rules.GroupBy(r => r.LangName))
                ComposeGroup(col.Item(), grp.Key, grp);
        });
    }
    void ComposeGroup(IContainer container, string language, IEnumerable<Rule> rules)
    {
        container
        .Element(request.ColorPalette.TableStyle)
        .DefaultTextStyle(s => s.FontSize(10))
        .Table(table =>
        {
            // The widths are 110 points for the key, whatever remains for the name, and 70 points
            // for the severity.
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(110);
                columns.RelativeColumn();
                columns.ConstantColumn(70);
            });

            // The title cell spans the key and name columns, so the header still fills three
            // columns.
            table.Header(header =>
            {

                header
                .Cell()
                .ColumnSpan(2)
                .Element(request.ColorPalette.HeaderStyle)
                .Text("Qualité du code " + language);

                header
                .Cell()
                .Element(request.ColorPalette.HeaderStyle)
                .AlignCenter()
                .Text("Sévérité");
            });
            // This starts false, so the first data row has no background and every second row gets
            // AltRowColor.
            bool alt = false;
            foreach (var r in rules)
            {
                // A rule with no impacts gets a null severity here, and that null is passed on to
                // GetName and GetColor.
                Severity? s = r.GetSeverity();
                // The key cell is also a QuestPDF named section, which gives the rule a location
                // that other parts of the document can link to.
                table
                .Cell()
                .Section(r.Key)
                .Element(container => alt
                                        ? container.Background(ColorPalette.AltRowColor).Element(ColorPalette.CellStyle)
                                        : container.Element(ColorPalette.CellStyle))
                .AlignCenter()
                .Text(r.Key);

                table
                .Cell()
                .Element(container => alt
                                        ? container.Background(ColorPalette.AltRowColor).Element(ColorPalette.CellStyle)
                                        : container.Element(ColorPalette.CellStyle))
                .Text(r.Name);

                table
                .Cell()
                .Element(container => alt
                                        ? container.Background(ColorPalette.AltRowColor).Element(ColorPalette.CellStyle)
                                        : container.Element(ColorPalette.CellStyle))
                .AlignCenter()
                .Text(s.GetName()).FontColor(s.GetColor(request.ColorPalette).Background);

                // This flips after all three cells, so the whole row shares one shade.
                alt = !alt;
            }
        });
    }
}
