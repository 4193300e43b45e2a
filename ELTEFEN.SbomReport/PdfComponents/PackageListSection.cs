/*
 * Renders a PDF section listing every package in the request as a two-column table of name and
 * version. Header and table styling come from the request's color palette, and body rows alternate
 * between plain and shaded backgrounds. QuestPDF calls Compose when it lays out the document that
 * includes this component.
 */
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Models;
using QuestPDF;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SbomReport.PdfComponents;

internal class PackageListSection : IComponent
{
    private readonly DocumentRequest _request;

    public PackageListSection(DocumentRequest request)
    {
        _request = request;
    }

    public void Compose(IContainer container)
    {
        container.Column(column =>
        {
            column.Spacing(5);
            column.Item().Text("Toutes les dépendances").FontSize(16).Bold();

            column.Item().Element(_request.ColorPalette.TableStyle).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn();
                    // The version column is fixed at 133 points, and the name column takes the
                    // rest of the width.
                    columns.ConstantColumn(133f);
                });

                table.Header(header =>
                {
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).Text("Nom");
                    header.Cell().Element(_request.ColorPalette.HeaderStyle).AlignCenter().Text("Version");
                });

                bool alt = false;

                // Reads the captured alt flag each time it runs, so it picks up the row's current
                // state.
                IContainer AltCellStyle(IContainer container)
                {
                    return (alt ? container.Background(ColorPalette.AltRowColor) : container)
                        .Element(ColorPalette.CellStyle);
                }

                foreach (PackageReference package in _request.Packages)
                {
                    table.Cell().Element(AltCellStyle).Text(package.Name);
                    table.Cell().Element(AltCellStyle).AlignCenter().Text(package.Version);
                    // Toggled only after both cells of a row, so they share one background. The
                    // first row is plain, the second shaded, and so on.
                    alt = !alt;
                }
            });
        });
    }
}
