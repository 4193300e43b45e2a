/*
 * Describes one scanned file with its active and suppressed vulnerabilities and the package ids
 * found in it.
 */
namespace ELTEFEN.SbomReport.Models;

public sealed class DependencyDto
{
    public class PackageDto
    {
        public required string Id { get; set; }
        public string? Confidence { get; set; }
    }

    public string FileName { get; set; }
    /// <summary>
    /// The lists start empty, so the report's LINQ queries can enumerate them without null checks.
    /// </summary>
    public List<VulnerabilityDto> Vulnerabilities { get; set; } = [];
    public List<VulnerabilityDto> SuppressedVulnerabilities { get; set; } = [];
    public List<PackageDto> Packages { get; set; } = [];
}
