/*
 * Picks one severity for an issue: the greatest-ranked security impact if any exists, otherwise
 * the greatest-ranked impact of any quality.
 */
using ELTEFEN.Shared.Models;

namespace ELTEFEN.SonarReport.Extensions
{
    internal static class IssueExtensions
    {
        public static Severity? GetSeverity(this Issue issue)
        {
            Impacts? securityImpact = issue.Impacts.Where(i => i.SoftwareQuality == SoftwareQuality.SECURITY)
                                                        .MaxBy(i => i.Severity);

            // With no impacts at all, both lookups find nothing and the result is null.
            return securityImpact != null
                ? securityImpact.Severity
                : issue.Impacts.MaxBy(i => i.Severity)?.Severity;
        }
    }
}
