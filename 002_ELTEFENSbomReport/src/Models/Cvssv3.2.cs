namespace ELTEFEN.SbomReport.Models;

public sealed class Cvssv3
{
    public double? BaseScore { get; set; }
    public string? BaseSeverity { get; set; }
}
