/*
 * Pairs a software-quality category with the severity of its impact.
 */
namespace ELTEFEN.SonarReport.Models;

public class Impacts
{
    public required SoftwareQuality SoftwareQuality { get; set; }
    public required Shared.Severity Severity { get; set; }
}
