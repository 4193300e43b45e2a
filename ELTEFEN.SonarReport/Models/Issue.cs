/*
 * An analysis issue, holding its key, project, component, rule and message, along with the impacts
 * used to work out its severity.
 */
using ELTEFEN.Shared;

namespace ELTEFEN.SonarReport.Models;
public class Issue : IWithImpacts
{
    public required string Key { get; set; }
    public required string Project { get; set; }
    public required string Component { get; set; }
    public required string Rule { get; set; }
    /// <summary>
    /// This defaults to an empty array, so GetSeverity returns null when no impacts are set.
    /// </summary>
    public Impacts[] Impacts { get; set; } = [];
    public required string Message { get; set; }

}
