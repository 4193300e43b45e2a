/*
 * Pairs one software quality with its severity, forming one impact entry.
 */
namespace ELTEFEN.Shared.Models;

public class Impacts
{
    public required SoftwareQuality SoftwareQuality { get; set; }
    public required Severity Severity { get; set; }
}
