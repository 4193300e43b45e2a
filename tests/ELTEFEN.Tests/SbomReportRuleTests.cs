/*
 * Unit-tests how dependency-check findings become report issues, on VulnerabilityDto objects built
 * in memory, with no file or PDF involved. It covers which severity is chosen, the fields ToIssue
 * fills, the fallback and cutting of the comment, package-id parsing, and which findings GetIssues
 * and GetFalsePositives keep.
 */
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Models;

namespace ELTEFEN.Tests;

/// <summary>The rules that the dependency report rests on.</summary>
public class SbomReportRuleTests
{
    /// <summary>
    /// Severity text is matched without regard to case, and Moderate reads as MEDIUM and Critical
    /// as BLOCKER. Score bands traced here: 9.0 gives BLOCKER, 7.0 HIGH, 0.1 LOW, and 0.0 or no
    /// score INFO.
    /// </summary>
    [Theory]
    [InlineData("low", "CRITICAL", 9.8, Severity.LOW)]       // the finding's own level before the CVSS one
    [InlineData(null, "high", 2.0, Severity.HIGH)]           // then the CVSS level
    [InlineData("Moderate", null, null, Severity.MEDIUM)]
    [InlineData("Critical", null, null, Severity.BLOCKER)]
    [InlineData("UNKNOWN", "HIGH", 4.0, Severity.MEDIUM)]    // unknown text falls to the score, not to the CVSS level
    [InlineData(null, null, 9.0, Severity.BLOCKER)]
    [InlineData(null, null, 7.0, Severity.HIGH)]
    [InlineData(null, null, 0.1, Severity.LOW)]
    [InlineData(null, null, 0.0, Severity.INFO)]
    [InlineData(null, null, null, Severity.INFO)]
    public void MapSeverity_TakesTheTextLevelFirst_ThenTheScore(string? severity, string? baseSeverity, double? score, Severity expected)
    {
        // Cvssv3 stays null when both of its inputs are null, so the last case also covers a
        // finding with no CVSS block at all.
        var vulnerability = new VulnerabilityDto
        {
            Severity = severity,
            Cvssv3 = baseSeverity is null && score is null ? null : new Cvssv3 { BaseSeverity = baseSeverity, BaseScore = score },
        };

        Assert.Equal(expected, vulnerability.MapSeverity());
    }

    [Fact]
    public void ToIssue_MakesASecurityIssueOfTheFinding()
    {
        // The symbol characters are removed from both the file name and the reference, together
        // with the space left before the one in the name. The issue gets a single SECURITY impact
        // at the mapped severity.
        var issue = new VulnerabilityDto { Name = "CVE-2021-44228 \u26a0", Severity = "HIGH", Notes = "vu" }
            .ToIssue("lib\u2705.jar", "projet", null, falsePositive: true);

        Assert.Equal(("lib.jar", "CVE-2021-44228", "projet", true, "vu"), (issue.FileName, issue.Reference, issue.Project, issue.FalsePositive, issue.Notes));
        var impact = Assert.Single(issue.Impacts);
        Assert.Equal((SoftwareQuality.SECURITY, Severity.HIGH), (impact.SoftwareQuality, impact.Severity));
    }

    [Fact]
    public void Comment_FallsBackFromDescriptionToCwesToScoreToName()
    {
        string Comment(VulnerabilityDto v) => v.ToIssue("a.jar", "p", null).ReferenceComment;

        // Fallback order: the trimmed description first. When it holds nothing usable, as with a
        // lone symbol, the CWEs are joined after "Category: ", and they win over a score. An empty
        // CWE list falls to "CVSS Score: " and the score. After that comes "Reference: " and the
        // name, or "unknown" when there is no name.
        Assert.Equal("Lecture hors limites", Comment(new() { Name = "CVE-1", Description = " Lecture hors limites ", Cwes = ["CWE-125"] }));
        Assert.Equal("Category: CWE-125, CWE-787", Comment(new() { Name = "CVE-1", Description = "\u2705", Cwes = ["CWE-125", "CWE-787"], Cvssv3 = new() { BaseScore = 5 } }));
        Assert.Equal("CVSS Score: 7.5", Comment(new() { Name = "CVE-1", Cwes = [], Cvssv3 = new() { BaseScore = 7.5 } }));
        Assert.Equal("Reference: CVE-1", Comment(new() { Name = "CVE-1" }));
        Assert.Equal("Reference: unknown", Comment(new()));
    }

    /// <summary>
    /// Traced: at 20 the first 20 characters are "Alpha beta, gamma de", cut back to the space
    /// after "gamma". At 12 the cut leaves "Alpha beta,", and the comma is dropped. 31 is the full
    /// length, so nothing is cut. 0 and null mean no limit.
    /// </summary>
    [Theory]
    [InlineData(20, "Alpha beta, gamma delta epsilon", "Alpha beta, gamma…")]   // cut back to the last space
    [InlineData(12, "Alpha beta, gamma delta epsilon", "Alpha beta…")]          // the comma before the cut goes
    [InlineData(5, "Alphabetagamma", "Alpha…")]                                 // no space: hard cut
    [InlineData(31, "Alpha beta, gamma delta epsilon", "Alpha beta, gamma delta epsilon")]
    [InlineData(0, "Alpha beta, gamma delta epsilon", "Alpha beta, gamma delta epsilon")]
    [InlineData(null, "Alpha beta, gamma delta epsilon", "Alpha beta, gamma delta epsilon")]
    public void Comment_IsCutAtTheMaximumDescriptionLength(int? max, string description, string expected)
    {
        var issue = new VulnerabilityDto { Name = "CVE-1", Description = description }.ToIssue("a.jar", "p", max);

        Assert.Equal(expected, issue.ReferenceComment);
    }

    /// <summary>
    /// Only trailing zero groups go, so 2.10.0 becomes 2.10 (the 0 inside 10 stays) and 1.0.0
    /// becomes 1. With no pkg: prefix the type is null, and with no @ the version is null.
    /// </summary>
    [Theory]
    [InlineData("pkg:maven/org.example/lib@2.10.0", "maven", "org.example/lib", "2.10")]
    [InlineData("pkg:npm/left-pad@1.0.0", "npm", "left-pad", "1")]
    [InlineData("lib@3.0.1", null, "lib", "3.0.1")]
    [InlineData("pkg:generic/lib", "generic", "lib", null)]
    public void PackageReference_ParsesTypeNameAndVersion(string id, string? type, string name, string? version)
    {
        var package = PackageReference.Parse(id);

        Assert.Equal((type, name, version), (package.Type, package.Name, package.Version));
    }

    [Fact]
    public void PackageReference_RefusesATextWithoutName()
    {
        // An empty name before the @ throws FormatException instead of returning a package.
        Assert.Throws<FormatException>(() => PackageReference.Parse("@1.2.3"));
    }

    /// <summary>
    /// Puts the same findings in both the active and the suppressed list of one dependency, so each
    /// test shows how a method filters the same input.
    /// </summary>
    private static DependencyCheckReport Report(params VulnerabilityDto[] findings) => new()
    {
        Dependencies = [new() { FileName = "a.jar", Vulnerabilities = [.. findings], SuppressedVulnerabilities = [.. findings] }],
    };

    [Fact]
    public void GetIssues_LeavesOutFindingsBelowMedium()
    {
        // Only MEDIUM and above is kept, so LOW is dropped, and so is the finding with no
        // severity, which maps to INFO.
        var report = Report(
            new() { Name = "CVE-M", Severity = "MEDIUM" },
            new() { Name = "CVE-L", Severity = "LOW" },
            new() { Name = "CVE-I" });

        Assert.Equal(["CVE-M"], report.GetIssues("p", null).Select(i => i.Reference));
    }

    [Fact]
    public void GetFalsePositives_KeepsOnlySuppressedFindingsWithNotes()
    {
        // A suppressed finding is kept only when its notes are not blank and its severity reaches
        // MEDIUM. The issue returned is flagged FalsePositive and carries the notes.
        var report = Report(
            new() { Name = "CVE-N", Severity = "HIGH", Notes = "Non exposé" },
            new() { Name = "CVE-B", Severity = "HIGH", Notes = "  " },
            new() { Name = "CVE-L", Severity = "LOW", Notes = "Non exposé" });

        var falsePositive = Assert.Single(report.GetFalsePositives("p", null));
        Assert.Equal(("CVE-N", true, "Non exposé"), (falsePositive.Reference, falsePositive.FalsePositive, falsePositive.Notes));
    }
}
