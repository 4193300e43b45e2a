/*
 * Immutable value pairing a severity with a name and count.
 */
using ELTEFEN.Shared.Models;

namespace ELTEFEN.SonarReport.Models
{
    internal readonly record struct SeverityGroup(Severity Severity, string Name, int Count);
}
