/*
 * Flattens a parsed dependency-check report into issue and package lists, with each issue tagged
 * by project id.
 */
using ELTEFEN.Shared;

namespace ELTEFEN.SbomReport.Models;

public class DependencyCheckIssue
{
    public required string FileName { get; set; }
    public required string Reference { get; set; }
    public required string ReferenceComment { get; set; }
    public bool FalsePositive { get; set; } = false;
    public string? Notes { get; set; } = null;
    public required string Project { get; set; }
    public required Severity Severity { get; set; }
}

public sealed class DependencyCheckReport
{
    public ProjectInfo? ProjectInfo { get; set; }

    public List<DependencyDto> Dependencies { get; set; } = [];

    /// <summary>
    /// Only vulnerabilities whose mapped severity is at least MINOR become issues. Each issue
    /// carries its dependency's file name and is marked as not a false positive.
    /// </summary>
    public IEnumerable<DependencyCheckIssue> GetIssues(string projectId, int? maxDescriptionLength)
    {
        return Dependencies.SelectMany(d => d.Vulnerabilities.Where(v => v.MapSeverity() >= Severity.MINOR).Select(v => v.ToIssue(d.FileName, projectId, maxDescriptionLength, false)));
    }

    public IEnumerable<PackageReference> GetPackages()
    {
        return Dependencies.SelectMany(d => d.Packages).Select(p => PackageReference.Parse(p.Id));
    }

    /// <summary>
    /// A suppressed vulnerability becomes a false positive only when it is at least MINOR and has
    /// non-blank notes. Suppressed entries without notes are dropped entirely.
    /// </summary>
    public IEnumerable<DependencyCheckIssue> GetFalsePositives(string projectId, int? maxDescriptionLength)
    {
        return Dependencies.SelectMany(d => d.SuppressedVulnerabilities.Where(v => v.MapSeverity() >= Severity.MINOR && !string.IsNullOrWhiteSpace(v.Notes)).Select(v => v.ToIssue(d.FileName, projectId, maxDescriptionLength, true)));
    }

    public IEnumerable<DependencyCheckIssue> GetIssuesAndFalsePositives(string projectId, int? maxDescriptionLength)
    {
        // Real issues come first, followed by false positives.
        return GetIssues(projectId, maxDescriptionLength).Concat(GetFalsePositives(projectId, maxDescriptionLength));
    }

    /// <summary>
    /// Gives an empty string when no project info is present.
    /// </summary>
    public string Name => ProjectInfo?.Name ?? "";
}
