/*
 * Builds a QuestPDF security review report. Each page has a header holding a fixed label and the
 * reference. The body starts with a fixed report title plus the given title and a metadata table,
 * then continues with caller-supplied content, and the page ends with caller-supplied footer text.
 * Create lays out the page and calls ReportMetadata for the table. Both callbacks passed to Create
 * run when QuestPDF composes the document. The body callback receives the same column, so its
 * items follow the metadata block. Every colour comes from the palette passed to the constructor.
 */
using ELTEFEN.Shared.Models;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ELTEFEN.Shared.Services;

public class CqDocument(
    string reference,
    string title,
    Models.ColorPalette colorPalette,
    string[] applications,
    IReadOnlyDictionary<string, string> extraMetadata)
{
    public Document Create(
        Action<ColumnDescriptor> bodyContent,
        Action<TextDescriptor> footerContent)
    {
        // The lambda runs when the document is generated, not when Create returns, so the review
        // date in the table is taken at generation time.
        return Document.Create(document =>
        {
            document.Page(page =>
            {
                page.Margin(15);
                page.PageColor(colorPalette.Surface.Background);
                page.DefaultTextStyle(text => text.FontColor(colorPalette.Surface.Foreground));

                // The bottom border uses Primary.Subtle and falls back to Primary.Background when
                // the palette leaves Subtle null.
                page.Header()
                    .BorderBottom(1)
                    // Ligne de base (titre / référence)
                    .BorderColor(colorPalette.Primary.Subtle ?? colorPalette.Primary.Background)
                    .Row(headerContent =>
                    {
                        // The two relative items split the header width equally: the fixed label
                        // sits on the left and the reference is aligned right.
                        headerContent.RelativeItem()
                            .PaddingBottom(5)
                            .Text("LormeRo")
                            .FontFamily("Cinzel");

                        headerContent.RelativeItem()
                            .PaddingBottom(5)
                            .AlignRight()
                            .Text(reference)
                            .FontColor(colorPalette.Primary.Background);
                    });

                page.Content()
                    .PaddingTop(15)
                    .Column(body =>
                {
                    // Spacing between RDV & free content
                    body.Item()
                        .PaddingBottom(20)
                        .Column(spaced =>
                        {
                            // The spacing of 20 applies only between the title block and the
                            // metadata table; the bottom padding of 20 above separates this group
                            // from the body content.
                            spaced.Spacing(20);

                            spaced.Item()
                                .Column(titleCol =>
                                {
                                    titleCol.Item()
                                        .AlignCenter()
                                        .Text("RAPPORT DE REVUE ANNUELLE DE SÉCURITÉ")
                                        .Bold()
                                        .FontSize(20);

                                    titleCol.Item()
                                        .AlignCenter()
                                        .Text(title)
                                        .Bold()
                                        .FontSize(20);
                                });

                            // Dynamic metadata table
                            spaced.Item().Element(ReportMetadata);
                        });

                    // Free content
                    bodyContent(body);
                });

                // The footer callback writes into one centred text block.
                page.Footer()
                    .AlignCenter()
                    .Text(footerContent);
            });
        });
    }

    public void ReportMetadata(IContainer container)
    {
        container.Element(colorPalette.TableStyle).Table(table =>
        {
            // The label column takes one quarter of the width and the value column three quarters.
            // Cells fill row by row, so each label cell must be followed by its value cell.
            table.ColumnsDefinition(columns =>
            {
                columns.RelativeColumn();
                columns.RelativeColumn(3);
            });

            table.Cell().Element(colorPalette.HeaderStyle).Text("Référence");
            table.Cell().Element(ColorPalette.CellStyle).Text(reference);
            table.Cell().Element(colorPalette.HeaderStyle).Text("Date de revue");
            // The current local time is written as day/month/year.
            table.Cell().Element(ColorPalette.CellStyle).Text(DateTime.Now.ToString("dd/MM/yyyy"));
            // With two or more applications the label becomes Applications; with one or zero it
            // stays Application. Values are joined with " - ", so an empty array leaves the cell
            // blank.
            table.Cell().Element(colorPalette.HeaderStyle).Text($"Application{(applications.Length > 1 ? 's' : "")}");
            table.Cell().Element(ColorPalette.CellStyle).Text(string.Join(" - ", applications));

            // Extra rows follow the fixed ones in the dictionary's enumeration order; an empty
            // dictionary adds no rows.
            foreach (var entry in extraMetadata)
            {
                table.Cell().Element(colorPalette.HeaderStyle).Text(entry.Key);
                table.Cell().Element(ColorPalette.CellStyle).Text(entry.Value);
            }
        });
    }
}
