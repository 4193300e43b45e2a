/*
 * Member names are upper case because the string enum converter matches JSON values by name.
 * Severity is ordered from lowest to highest.
 */
namespace ELTEFEN.Shared.Models;

public enum SoftwareQuality
{
    MAINTAINABILITY,
    RELIABILITY,
    SECURITY,
}

public enum Severity
{
    INFO,
    LOW,
    MEDIUM,
    HIGH,
    BLOCKER,
}
