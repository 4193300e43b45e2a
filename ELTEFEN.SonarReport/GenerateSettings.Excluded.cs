/*
 * Command-line options for a report run. Spectre.Console.Cli fills them from the arguments before
 * GenerateCommand executes.
 */
using ELTEFEN.Shared;
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

internal class GenerateSettings : BaseSettings
{
    [CommandOption("--sonar-uri")]
    public Uri? SonarUri { get; init; }

    [CommandOption("--sonar-token")]
    public string? SonarToken { get; init; }

    /// <summary>
    /// Given as key=value. The keys are joined into the issues query as components, and
    /// CodeIssuesTable looks up the values as project labels.
    /// </summary>
    [CommandOption("-p|--project")]
    public IReadOnlyDictionary<string, string> Projects { get; init; } = new Dictionary<string, string>();

    [CommandOption("--exclude")]
    public string[] Exclude { get; init; } = [];

    /// <summary>
    /// Every language is sent in a single comma-joined rules query.
    /// </summary>
    [CommandOption("-l|--language")]
    public string[] Language { get; set; } = [];
}
