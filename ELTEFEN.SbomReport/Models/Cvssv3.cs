/*
 * Holds an optional CVSS v3 base score and its severity label.
 */
namespace ELTEFEN.SbomReport.Models;

public sealed class Cvssv3
{
    public double? BaseScore { get; set; }
    public string? BaseSeverity { get; set; }
}
