/*
 * Ordered levels; Severity's declaration order drives the >= filtering comparisons.
 */
namespace ELTEFEN.SonarReport.Models;

public enum Severity
{
    INFO,
    LOW,
    MEDIUM,
    HIGH,
    BLOCKER
}

public enum SoftwareQuality
{
    MAINTAINABILITY,
    RELIABILITY,
    SECURITY
}
