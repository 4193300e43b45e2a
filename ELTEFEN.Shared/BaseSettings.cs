/*
 * Defines the command-line options that commands deriving from this class share: where the
 * generated PDF is written, extra label and value rows for the document's details table, and the
 * colour palette used to render it.
 */
using System.ComponentModel;

using System.Collections.Generic;

using Spectre.Console.Cli;



namespace ELTEFEN.Shared;



/// <summary>
/// The properties are init-only, so values are fixed once set. ColorPalette carries no command
/// option attribute, so it keeps its default palette unless code sets it.
/// </summary>
public class BaseSettings : CommandSettings

{

    /// <summary>

    /// Output filename for the generated PDF. Uses '{0}' as a placeholder for reference.

    /// </summary>

    [CommandOption("-o|--out")]

    [DefaultValue("out/{0}.pdf")]

    public string OutputFile { get; init; } = "out/{0}.pdf";



    /// <summary>

    /// Additional metadata information to be included in the document header (e.g. Key-Value pairs such as 'Author', 'Reviewer', etc.)

    /// </summary>

    [CommandOption("--extra-column")]

    public IReadOnlyDictionary<string, string> ExtraColumns { get; init; } = new Dictionary<string, string>{

        { "Responsable revue", "Jean Exemple - Responsable IT" },

        { "Validation direction", "Marie Modele - Directeur Général" }

    };



    /// <summary>

    /// Color scheme palettes to be used to produce a more (or less) atrractive document, depending on the color preferences of the readers

    /// </summary>

    public ColorPalette ColorPalette { get; init; } = new ColorPalette();

}
