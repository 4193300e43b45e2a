/*
 * Holds the name, group id and artifact id describing a project.
 */
namespace ELTEFEN.SbomReport.Models;

public sealed class ProjectInfo
{
    public string Name { get; set; }
    public string GroupId { get; set; }
    public string ArtifactId { get; set; }
}
