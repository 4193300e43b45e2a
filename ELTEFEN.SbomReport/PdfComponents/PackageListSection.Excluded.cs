/*
 * Renders a heading and a two-column table of every package name and version, in the order the
 * request holds them, with every second row shaded.
 */
using ELTEFEN.Shared;
using ELTEFEN.SbomReport.Models;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace ELTEFEN.SbomReport.PdfComponents;

/// <summary>
/// Component de la liste des paquets
/// </summary>
/// <param name="request">Request contenant les informations du document.</param>
internal class PackageListSection(DocumentRequest request) : IComponent
{
    public void Compose(IContainer container)
    {
        container.Column(column =>
        {
            column.Spacing(5);

            column.Item().Text("Toutes les dépendances").Bold().FontSize(16);

            column.Item().Element(request.ColorPalette.TableStyle).Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn(1);

                    // The fixed width keeps the version column the same size on every page, while
                    // the name column takes the remaining width.
                    columns.ConstantColumn(133);
                });

                table.Header(header =>
                {
                    header.Cell().Element(request.ColorPalette.HeaderStyle).Text("Nom");
                    header.Cell().Element(request.ColorPalette.HeaderStyle).AlignCenter().Text("Version");
                });

                // AltCellStyle reads this shared flag. The flag flips only after both cells of a
                // row are styled, so the first row is plain, the second is shaded, and so on.
                bool alt = false;
                foreach (var package in request.Packages)
                {
                    table.Cell().Element(AltCellStyle).Text(package.Name);
                    table.Cell().Element(AltCellStyle).AlignCenter().Text(package.Version);

                    alt = !alt;

                    IContainer AltCellStyle(IContainer container)
                    {
                        return (alt
                        ? container.Background(ColorPalette.AltRowColor)
                        : container).Element(ColorPalette.CellStyle);
                    }
                }
            });
        });
    }
}
