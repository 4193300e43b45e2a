/*
 * Holds an optional CVSS v3 base score and severity, both nullable.
 */
namespace ELTEFEN.SonarReport.Models.DependencyCheck.Report;

public sealed class Cvssv3
{
    public double? BaseScore { get; set; }

    public string? BaseSeverity { get; set; }
}
