using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using ELTEFEN.Shared.Services;
using Spectre.Console.Cli;

namespace ELTEFEN.SbomReport;

internal class AppSettings : BaseSettings
{
    /// <summary>
    ///     Maximum length for description text. Will be ignored if <see langword="null"/>
    /// </summary>
    /// <remarks>
    ///     Whatever you set here it will always at least fit the first next sentence.
    /// </remarks>
    [CommandOption("--max-description")]
    [DefaultValue(1200)]
    public int? MaxDescriptionLength { get; set; } = 1200;

    /// <summary>
    ///     Merge multiple reports into one file no matter the <see cref="BaseSettings.OutputFile"/>
    /// </summary>
    [CommandOption("--merge")]
    [DefaultValue(false)]
    public bool MergeReports { get; set; }

    /// <summary>
    ///     Create an overview of all vulnerabilities in all components without duplicates
    /// </summary>
    [CommandOption("--overview")]
    [DefaultValue(false)]
    public bool Overview  { get; set; }

    /// <summary>
    ///     Overrides all other projects, gets projects information from SonarQube instance
    /// </summary>
    [CommandOption("--from-sonar")]
    public IReadOnlyDictionary<string, string> SonarProjects { get; set; } = new Dictionary<string, string>();

    /// <summary>
    ///     Overrides all other projects, gets projects information from file instead of API call.
    /// </summary>
    /// <remarks>
    ///     Entry point will always be the first project in the dictionary if there is one provided.
    /// </remarks>
    [CommandOption("--from-file")]
    public IReadOnlyDictionary<string, string> FileProjects { get; set;} = new Dictionary<string, string>();

    public ImmutableDictionary<string, string> AllProjects => FileProjects.Concat(SonarProjects).ToImmutableDictionary(p => p.Key, p => p.Value);

    [CommandOption("--false-positives")]
    [DefaultValue(false)]
    public bool ShowFalsePositives { get; set; }
}
