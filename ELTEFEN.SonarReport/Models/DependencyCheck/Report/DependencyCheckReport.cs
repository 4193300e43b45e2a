/*
 * Turns a dependency-check report into issues: each dependency's active vulnerabilities, and its
 * suppressed ones that carry notes, are kept if rated medium or above and become issues keyed by
 * file name and vulnerability name. Severity comes from the text label, else the CVSS v3 score.
 * The issue comment is the cleaned description, cut to a limit when one is given, else the CWEs,
 * the score or the name.
 */
namespace ELTEFEN.SonarReport.Models.DependencyCheck.Report;

public sealed class DependencyCheckReport
{
    public ProjectInfo? ProjectInfo { get; set; }
    public List<DependencyDto> Dependencies { get; set; } = new();

    public IEnumerable<DependencyCheckIssue> GetIssues(string projectId, int? maxDescriptionLength)
    {
        // The >= test follows the enum's declaration order, so MEDIUM, HIGH and BLOCKER pass while
        // LOW and INFO are dropped.
        return Dependencies.SelectMany(d =>
            d.Vulnerabilities
             .Where(v => v.MapSeverity() >= Severity.MEDIUM)
             .Select(v => v.ToIssue(d.FileName, projectId,maxDescriptionLength)));
    }

    public IEnumerable<DependencyCheckIssue> GetFalsePositives(string projectId, int? maxDescriptionLength)
    {
        return Dependencies.SelectMany(d =>
            d.SuppressedVulnerabilities
                .Where(v => v.MapSeverity() >= Severity.MEDIUM && !string.IsNullOrWhiteSpace(v.Notes))
                .Select(v => v.ToIssue(d.FileName, projectId, maxDescriptionLength, falsePositive: true)));
    }
}

public sealed class DependencyDto
{
    public string? FileName { get; set; }
    public List<VulnerabilityDto> Vulnerabilities { get; set; } = new();
    public List<VulnerabilityDto> SuppressedVulnerabilities { get; set; } = new();
}

public sealed class ProjectInfo
{
    public string? Name { get; set; }
    public string? GroupId { get; set; }
    public string? ArtifactId { get; set; }
}

public sealed class VulnerabilityDto
{
    /// <summary>
    /// Matches other-symbol, unassigned and private-use characters, which Sanitize deletes.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex Unsupported = new(
        @"[\p{So}\p{Cn}\p{Co}]",
        System.Text.RegularExpressions.RegexOptions.Compiled);

    public string? Name { get; set; }
    public string? Severity { get; set; }
    public string? Description { get; set; }
    public Cvssv3? Cvssv3 { get; set; }
    public List<string>? Cwes { get; set; }
    public string? Notes { get; set; }

    private static string Sanitize(string? s) => Unsupported.Replace(s ?? "", "").Trim();

    public DependencyCheckIssue ToIssue(string? fileName, string projectId, int? maxDescriptionLength, bool falsePositive = false) => new()
    {
        Key = $"{fileName}|{Name}",
        Project = projectId,
        FileName = fileName is { Length: > 0 } ? Sanitize(fileName) : "",
        Rule = $"owasp:{Name}",
        Reference = Name is { Length: > 0 } ? Sanitize(Name) : "",
        Message = "",
        ReferenceComment = BuildComment(maxDescriptionLength),
        Impacts = [new() { SoftwareQuality = SoftwareQuality.SECURITY, Severity = MapSeverity() }],
        FalsePositive = falsePositive,
        Notes = Notes
    };

    /// <summary>
    /// A non-null Severity hides BaseSeverity even if unrecognised, and then only the score
    /// decides: 7.5 gives HIGH, while a null or zero score gives INFO.
    /// </summary>
    public Models.Severity MapSeverity() => (Severity ?? Cvssv3?.BaseSeverity)?.ToUpperInvariant() switch
    {
        "CRITICAL" => Models.Severity.BLOCKER,
        "HIGH" => Models.Severity.HIGH,
        "MEDIUM" or "MODERATE" => Models.Severity.MEDIUM,
        "LOW" => Models.Severity.LOW,
        _ => Cvssv3?.BaseScore switch
        {
            >= 9 => Models.Severity.BLOCKER,
            >= 7 => Models.Severity.HIGH,
            >= 4 => Models.Severity.MEDIUM,
            > 0 => Models.Severity.LOW,
            _ => Models.Severity.INFO
        }
    };

    private string BuildComment(int? MaxDescriptionLength)
    {
        var desc = Sanitize(Description);
        if (desc is { Length: > 0 })
            return MaxDescriptionLength is null or 0 ? desc : Truncate(desc, MaxDescriptionLength.Value);

        if (Cwes is { Count: > 0 })
            return $"Category: {string.Join(", ", Cwes)}";

        // A score of 7.5 gives "CVSS Score: 7.5" in any culture.
        return Cvssv3?.BaseScore is { } score ? $"CVSS Score: {score.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)}" : $"Reference: {(Sanitize(Name) is { Length: > 0 } s ? s : "unknown")}";
    }

    private static string Truncate(string s, int MaxDescriptionLength)
    {
        // With limit 6, "abc def ghi" cuts to "abc de", then back to the space at index 3, giving
        // "abc…".
        if (s.Length <= MaxDescriptionLength) return s;
        // cut at last space before limit
        var cut = s[..MaxDescriptionLength];
        var lastSpace = cut.LastIndexOf(' ');
        // No space, or one only at index 0, keeps the hard cut.
        if (lastSpace > 0) cut = cut[..lastSpace];
        return cut.TrimEnd('.', ',', ' ') + "…";
    }
}
