/*
 * Picks one severity for an entity from its impacts and prefers security impacts over all others.
 */
using ELTEFEN.Shared.Models;
using System.Linq;

namespace ELTEFEN.SonarReport.Extensions;

internal static class WithImpactsExtensions
{
    public static Severity? GetSeverity(this IWithImpacts entity)
    {
        var securityImpact = entity.Impacts.Where(i => i.SoftwareQuality == SoftwareQuality.SECURITY).MaxBy(i => i.Severity);
        // Only when there is no security impact does it take the greatest severity among all
        // impacts; with no impacts at all the result is null.
        return securityImpact is not null ? securityImpact.Severity : entity.Impacts.MaxBy(i => i.Severity)?.Severity;
    }
}
