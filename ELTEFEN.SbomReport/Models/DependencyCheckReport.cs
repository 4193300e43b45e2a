/*
 * Holds a deserialized dependency report and flattens it. Each dependency's vulnerabilities become
 * issues tagged with its file name, and its package ids become parsed package references.
 */
namespace ELTEFEN.SbomReport.Models;

public sealed class DependencyCheckReport
{
    public ProjectInfo? ProjectInfo { get; set; }

    public List<DependencyDto> Dependencies { get; set; } = [];

    public IEnumerable<DependencyCheckIssue> GetIssues(string projectId, int? maxDescriptionLength)
    {
        // Only MEDIUM severity and above is kept; the query is lazy, so filtering and conversion
        // run again on each enumeration.
        return Dependencies
            .SelectMany(d => d.Vulnerabilities
                .Where(v => v.MapSeverity() >= ELTEFEN.Shared.Models.Severity.MEDIUM)
                .Select(v => v.ToIssue(d.FileName, projectId, maxDescriptionLength, falsePositive: false)));
    }

    public IEnumerable<PackageReference> GetPackages()
    {
        // Parse throws FormatException on any id that does not match its pattern, and this
        // surfaces while the result is enumerated.
        return Dependencies
            .SelectMany(d => d.Packages)
            .Select(p => PackageReference.Parse(p.Id));
    }

    public IEnumerable<DependencyCheckIssue> GetFalsePositives(string projectId, int? maxDescriptionLength)
    {
        // A suppressed vulnerability counts as a false positive only when it also has non-blank
        // notes.
        return Dependencies
            .SelectMany(d => d.SuppressedVulnerabilities
                .Where(v => v.MapSeverity() >= ELTEFEN.Shared.Models.Severity.MEDIUM && !string.IsNullOrWhiteSpace(v.Notes))
                .Select(v => v.ToIssue(d.FileName, projectId, maxDescriptionLength, falsePositive: true)));
    }
}

public sealed class DependencyDto
{
    public string? FileName { get; set; }

    public List<VulnerabilityDto> Vulnerabilities { get; set; } = [];

    public List<VulnerabilityDto> SuppressedVulnerabilities { get; set; } = [];

    public List<PackageDto> Packages { get; set; } = [];

    public class PackageDto
    {
        public required string Id { get; set; }
        public string? Confidence { get; set; }
    }
}
