/*
 * Adds a project option to the shared base settings; it defaults to an empty map when the option
 * is left out.
 */
using ELTEFEN.Shared.Services;
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

internal class AppSettings : BaseSettings
{
    [CommandOption("-p|--project")]
    public IReadOnlyDictionary<string, string> Projects { get; set; } = new Dictionary<string, string>();
}
