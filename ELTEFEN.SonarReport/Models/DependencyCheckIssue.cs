/*
 * Models search-response issues and turns OWASP dependency-check issues into a richer type by
 * parsing their pipe-separated message. TryParse checks the rule and message prefixes and splits
 * the message into segments. It takes the file name and reference from their prefixed segments and
 * uses the text after the leading headers as an optionally truncated description. Every base Issue
 * field is copied onto the result.
 */
using System.Diagnostics.CodeAnalysis;

namespace ELTEFEN.SonarReport.Models;

public class Issue
{
    public required string Key { get; set; }
    public required string Project { get; set; }
    public required string Rule { get; set; }
    public required string Message { get; set; }
    public required IssueImpacts[] Impacts { get; set; }
}

public class DependencyCheckIssue : Issue
{
    public required string FileName { get; set; }
    public required string Reference { get; set; }
    public required string ReferenceComment { get; set; }
    public bool FalsePositive { get; set; }

    public string? Notes { get; set; }

    /// <summary>
    /// Leading segments that start with any of these, case-insensitively, are headers and are
    /// excluded from the description.
    /// </summary>
    private static readonly string[] HeaderPrefixes =
        ["filename:", "reference:", "cvss score:", "category:"];

    public static bool TryParse(Issue issue, [NotNullWhen(true)] out DependencyCheckIssue? dependencyCheckIssue, int? maxDescriptionLength)
    {
        dependencyCheckIssue = null;
        if (!issue.Rule.StartsWith("owasp", StringComparison.InvariantCultureIgnoreCase) || 
            !issue.Message.StartsWith("filename:", StringComparison.InvariantCultureIgnoreCase))
        {
            return false;
        }

        // For example, "filename: a.jar | reference: X | desc" gives three trimmed segments, and
        // empty segments are dropped.
        var splitted = issue.Message.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        if (splitted.Length < 3)
        {
            return false;
        }

        var referenceIndex = Array.FindIndex(splitted, p => p.StartsWith("reference:", StringComparison.InvariantCultureIgnoreCase));

        if (referenceIndex < 0)
        {
            return false;
        }

        // Only the unbroken run of headers from the start counts, so a header-like segment
        // appearing later stays in the description.
        var headerCount = 0;
        while (headerCount < splitted.Length &&
               HeaderPrefixes.Any(prefix => splitted[headerCount].StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)))
        {
            headerCount++;
        }

        // If every segment is a header, the last header is reused as the description; otherwise
        // the remaining segments are rejoined with a bare '|', losing the spaces that were around
        // the pipes.
        var comment = headerCount < splitted.Length 
            ? string.Join('|', splitted[headerCount..^0]) 
            : splitted.Last();

        // Slicing off 9 and 10 characters skips the "filename:" and "reference:" prefixes; a limit
        // of 100 cuts a 150-character description to its first 100 characters.
        dependencyCheckIssue = new DependencyCheckIssue
        {
            FileName = splitted[0][9..].Trim(),
            Reference = splitted[referenceIndex][10..].Trim(),
            ReferenceComment = maxDescriptionLength is { } maxLength && comment.Length > maxLength
                ? comment[..maxLength]
                : comment,
            Message = issue.Message,
            Key = issue.Key,
            Rule = issue.Rule,
            Impacts = issue.Impacts,
            Project = issue.Project
        };

        return true;
    }
}

public class IssueImpacts
{
    public required SoftwareQuality SoftwareQuality { get; set; }
    public required Severity Severity { get; set; }
}

internal class IssuesSearchResponse
{
    public required ResponsePaging Paging { get; set; }
    public required Issue[] Issues { get; set; }
}
