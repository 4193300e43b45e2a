/*
 * Recognises issues whose rule starts with "owasp" and whose message is a pipe-separated list
 * beginning with a "filename:" field, and converts them into DependencyCheckIssue objects.
 * TryParse reads the file name and reference from their fields and treats the run of leading known
 * header fields as metadata. It keeps everything after that run as the reference comment and
 * copies the generic issue fields across.
 */
using ELTEFEN.Shared.Models;
using System.Diagnostics.CodeAnalysis;

namespace ELTEFEN.SbomReport.Models;

public class DependencyCheckIssue : Issue
{
    // Basic information
    public required string FileName { get; set; }
    public required string Reference { get; set; }
    public required string ReferenceComment { get; set; }

    public bool FalsePositive { get; set; }
    public string? Notes { get; set; }

    /// <summary>
    /// Counting stops at the first segment that matches none of these prefixes, so a header that
    /// appears after free text stays in the content.
    /// </summary>
    private static readonly string[] HeaderPrefixes =
    [
        "filename:",
        "reference:",
        "cvss score:",
        "category:"
    ];

    public static bool TryParse(Issue issue, [NotNullWhen(true)] out DependencyCheckIssue? dependencyCheckIssue,
        int? maxDescriptionLength)
    {
        dependencyCheckIssue = null;

        if (!issue.Rule.StartsWith("owasp", StringComparison.InvariantCultureIgnoreCase) ||
            !issue.Message.StartsWith("filename:", StringComparison.InvariantCultureIgnoreCase))
            return false;

        // Segments are trimmed and empty ones dropped. For example, "filename: a.jar | reference:
        // CVE-1 | cvss score: 7 | Bad | worse" gives five segments, a header count of 3, the
        // content "Bad|worse", the file name "a.jar" and the reference "CVE-1".
        var splitted = issue.Message
            .Split('|', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (splitted.Length < 3)
            return false;

        var referenceIndex =
            Array.FindIndex(splitted, p => p.StartsWith("reference:", StringComparison.InvariantCultureIgnoreCase));
        if (referenceIndex < 0)
            return false;

        // Find where content starts (after all header fields)
        var headerCount = 0;
        while (headerCount < splitted.Length &&
               HeaderPrefixes.Any(prefix => splitted[headerCount].StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)))
        {
            headerCount++;
        }

        // When every segment is a header, the last segment is used as the content.
        var contentOnly = headerCount < splitted.Length
            ? string.Join('|', splitted[headerCount..])
            : splitted[^1];

        dependencyCheckIssue = new DependencyCheckIssue
        {
            FileName = splitted[0][9..].Trim(),
            Reference = splitted[referenceIndex][10..].Trim(),
            ReferenceComment = maxDescriptionLength is { } m && m < contentOnly.Length
                ? contentOnly[..m]
                : contentOnly,
            Message = issue.Message,
            Key = issue.Key,
            Rule = issue.Rule,
            Impacts = issue.Impacts,
            Project = issue.Project,
            Component = issue.Component
        };
        return true;
    }
}
