/*
 * Defines the command-line options shared by commands: the server address, an optional token, an
 * output path template and extra metadata columns. It also holds a colour palette that is not
 * bound to any option.
 */
using System.ComponentModel;
using ELTEFEN.Shared.Models;
using Spectre.Console.Cli;

namespace ELTEFEN.Shared.Services;

public class BaseSettings : CommandSettings
{
    [CommandOption("--sonar-uri")]
    public Uri? SonarUri { get; init; }

    [CommandOption("--sonar-token")]
    public string? SonarToken { get; init; }

    /// <summary>
    /// {0} is a string.Format placeholder that callers fill in to build the file name.
    /// </summary>
    [CommandOption("-o|--out")]
    [DefaultValue("out/{0}.pdf")]
    public string OutputFile { get; init; } = "out/{0}.pdf";

    /// <summary>
    /// When the option is absent, two preset entries are used, each with a label as key and text as
    /// value.
    /// </summary>
    [CommandOption("--extra-column")]
    public IReadOnlyDictionary<string, string> ExtraColumns { get; init; } = new Dictionary<string, string>
    {
        ["Responsable revue"] = "Jean DUPONT - Responsable IT",
        ["Validation direction"] = "Marie MARTIN - Directeur Général",
    };

    public Models.ColorPalette ColorPalette { get; init; } = new();
}
