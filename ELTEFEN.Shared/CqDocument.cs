/*
 * Builds the report PDF from one ColorPalette: a page with a header line, a centred title block, a
 * details table, and body and footer content supplied by the caller. SeverityExtensions map a
 * severity to the palette entry and the French label used to show it. CqDocument takes its
 * reference, title, applications and extra rows when it is constructed.
 */
using System;

using System.Collections.Generic;

using QuestPDF.Fluent;

using QuestPDF.Helpers;

using QuestPDF.Infrastructure;



namespace ELTEFEN.Shared;



public static class SeverityExtensions {

    /// <summary>
    /// Null, INFO and any value outside the enum fall through to the neutral Base entry, while
    /// BLOCKER and HIGH share Error.
    /// </summary>
    public static ColorPalette.PaletteColor GetColor(this Severity? severity, ColorPalette colorPalette) {

        return severity switch {

            Severity.BLOCKER => colorPalette.Error,

            Severity.HIGH => colorPalette.Error,

            Severity.MEDIUM => colorPalette.Warning,

            Severity.LOW => colorPalette.Secondary,

            _ => colorPalette.Base

        };

    }



    public static ColorPalette.PaletteColor GetColor(this Severity severity, ColorPalette colorPalette) =>

        ((Severity?)severity).GetColor(colorPalette);



    /// <summary>
    /// Returns null for a null severity or an undefined enum value, so callers must handle a
    /// missing label.
    /// </summary>
    public static string? GetName(this Severity? severity) {

        return severity switch {

            Severity.BLOCKER => "ÉLÉVÉE",

            Severity.HIGH => "ÉLÉVÉE",

            Severity.MEDIUM => "MOYENNE",

            Severity.LOW => "FAIBLE",

            Severity.INFO => "INFO",

            _ => null

        };

    }



    public static string? GetName(this Severity severity) => ((Severity?)severity).GetName();

}



/// <summary>
/// The constructor parameters are captured and read each time Create or ReportMetadata runs. The
/// applications array must not be null, because its Length is read.
/// </summary>
public class CqDocument(string reference, string title, ColorPalette colorPalette, string[] applications, IReadOnlyDictionary<string, string> extraMetadata) {

    public Document Create(Action<ColumnDescriptor> bodyContent, Action<TextDescriptor> footerContent) {

        return Document.Create(document => {

            document.Page(page => {

                page.Margin(15);

                page.PageColor(colorPalette.Surface.Background);

                page.DefaultTextStyle(text => text.FontColor(colorPalette.Surface.Foreground));



                page.Header()

                    .BorderBottom(1)

                    .BorderColor(colorPalette.Primary.Subtle ?? colorPalette.Primary.Background)

                    .Row(headerContent => {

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

                    .Column(body => {

                        body.Item()

                            .PaddingBottom(20)

                            .Column(spaced => {

                                spaced.Spacing(20);

                                spaced.Item().Column(titleCol => {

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

                                spaced.Item().Element(ReportMetadata);

                            });

                        // Called after the title and details block, so anything the callback adds
                        // to the same column appears below them.
                        bodyContent(body);

                    });

                

                page.Footer()

                    .AlignCenter()

                    .Text(footerContent);

            });

        });

    }

    

    /// <summary>
    /// Cells fill the two-column table left to right, so each header and value pair of calls forms
    /// one row, and the order of the calls sets the row order. Widths 1 and 3 give the label column
    /// a quarter of the table.
    /// </summary>
    public void ReportMetadata(IContainer container) {

        container

            .Element(colorPalette.TableStyle)

            .Table(table => {

                table.ColumnsDefinition(columns => {

                    columns.RelativeColumn(1);

                    columns.RelativeColumn(3);

                });



                table.Cell().Element(colorPalette.HeaderStyle).Text("Référence");

                table.Cell().Element(ColorPalette.CellStyle).Text(reference);



                table.Cell().Element(colorPalette.HeaderStyle).Text("Date de revue");

                // Uses the local clock at render time, formatted day/month/year.
                table.Cell().Element(ColorPalette.CellStyle).Text(DateTime.Now.ToString("dd/MM/yyyy"));



                // The label gains an s only for two or more applications. Values are joined with "
                // - ", so [A, B] gives "A - B", and an empty array leaves the value cell empty.
                table.Cell().Element(colorPalette.HeaderStyle).Text("Application" + (applications.Length > 1 ? 's' : ""));

                table.Cell().Element(ColorPalette.CellStyle).Text(string.Join(" - ", applications));

                

                // Adds one row per extra entry after the three fixed rows, in the dictionary's
                // enumeration order.
                foreach (var data in extraMetadata) {

                    table.Cell().Element(colorPalette.HeaderStyle).Text(data.Key);

                    table.Cell().Element(ColorPalette.CellStyle).Text(data.Value);

                }

            });

    }

}
