/*
 * Pairs a software quality with its severity; the required modifier makes object initializers set
 * both.
 */
namespace ELTEFEN.Shared.Models;

public class IssueImpacts
{
    public required SoftwareQuality SoftwareQuality { get; set; }
    public required Severity Severity { get; set; }
}
