/*
 * Holds the generate command's options: project mappings, excluded entries and languages, each
 * defaulting to empty, on top of BaseSettings.
 */
using ELTEFEN.Shared.Services;
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

class GenerateSettings : BaseSettings
{
    [CommandOption("-p|--project")]
    public IReadOnlyDictionary<string, string> Projects { get; init; } = new Dictionary<string, string>();

    [CommandOption("--exclude")]
    public string[] Exclude { get; init; } = [];

    [CommandOption("-l|--language")]
    public string[] Language { get; set; } = [];
}
