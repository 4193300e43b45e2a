/*
 * Picks the highest severity among the security impacts, otherwise the highest among all impacts,
 * or null when there are no impacts.
 */
using System.Linq;
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared;

namespace ELTEFEN.SonarReport.Extensions;
static class WithImpactsExtensions
{
    public static Severity? GetSeverity(this IWithImpacts entity)
    {
        return (entity.Impacts.Where(i => i.SoftwareQuality == SoftwareQuality.SECURITY)
        .MaxBy(i => i.Severity)
        ?? entity.Impacts.MaxBy(i => i.Severity))
        ?.Severity;
    }
}
