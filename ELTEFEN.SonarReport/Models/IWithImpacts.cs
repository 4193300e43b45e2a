/*
 * Lets issues and rules share the severity lookup through their impacts.
 */
using ELTEFEN.Shared;

namespace ELTEFEN.SonarReport.Models;
public interface IWithImpacts
{
    Impacts[] Impacts { get; set; }

}

public enum SoftwareQuality
{
    MAINTAINABILITY,
    RELIABILITY,
    SECURITY
}
