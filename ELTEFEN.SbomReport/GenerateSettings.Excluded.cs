/*
 * Command-line options added to the shared base settings: merging, package listing, a description
 * length cap and the input JSON files.
 */
using Spectre.Console.Cli;
using System.ComponentModel;
using ELTEFEN.Shared;

namespace ELTEFEN.SbomReport;

internal class GenerateSettings : BaseSettings
{
    [CommandOption("--merge")]
    [DefaultValue(false)]
    public bool MergeReports { get; init; }

    [CommandOption("--list-packages")]
    [DefaultValue(false)]
    public bool ListPackages { get; init; }

    [CommandOption("--max-description")]
    [DefaultValue(1200)]
    public int? MaxDescriptionLength { get; init; } = 1200;

    /// <summary>
    /// Repeat the option to pass several files.
    /// </summary>
    [CommandOption("--from-file")]
    public string[] Projects { get; init; } = [];
}
