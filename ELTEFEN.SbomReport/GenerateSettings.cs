/*
 * Declares the command-line options for report generation, bound from flags by Spectre.Console.Cli
 * on top of the shared BaseSettings. Projects can come from two option maps, and AllProjects
 * merges them into one lookup.
 */
using ELTEFEN.Shared.Services;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Text.Json.Serialization;
using Spectre.Console.Cli;
using ELTEFEN.Shared.Models;
using Spectre.Console;

namespace ELTEFEN.SbomReport;

internal class GenerateSettings : BaseSettings
{
    /// <summary>
    /// Built anew on each read, file projects first and then Sonar projects. A key given under both
    /// options can make ToImmutableDictionary throw an ArgumentException.
    /// </summary>
    public ImmutableDictionary<string, string> AllProjects
        => FileProjects.Concat(SonarProjects).ToImmutableDictionary(p => p.Key, p => p.Value);

    [CommandOption("--merge")]
    [DefaultValue(false)]
    public bool MergeReports { get; init; }

    [CommandOption("--overview")]
    [DefaultValue(false)]
    public bool Overview { get; init; }

    /// <summary>
    /// Nullable, so the option can be left without a limit, while both the attribute and the
    /// initializer default it to 1200.
    /// </summary>
    [CommandOption("--max-description")]
    [DefaultValue(1200)]
    public int? MaxDescriptionLength { get; init; } = 1200;

    [CommandOption("--from-sonar")]
    public IReadOnlyDictionary<string, string> SonarProjects { get; init; } = new Dictionary<string, string>();

    [CommandOption("--from-file")]
    public IReadOnlyDictionary<string, string> FileProjects { get; init; } = new Dictionary<string, string>();


    [CommandOption("--false-positives")]
    [DefaultValue(false)]
    public bool ShowFalsePositives { get; init; }

    [CommandOption("--list-packages")]
    [DefaultValue(false)]
    public bool ListPackages { get; init; }
}
