/*
 * Issue and rule records read from search responses. Both expose an Impacts array through
 * IWithImpacts, so either type can be read the same way.
 */
namespace ELTEFEN.Shared.Models;

public interface IWithImpacts
{
    Impacts[] Impacts { get; set; }
}

public class Issue : IWithImpacts
{
    public required string Key { get; set; }
    public required string Project { get; set; }
    public required string Component { get; set; }
    public required string Rule { get; set; }
    public required string Message { get; set; }
    /// <summary>
    /// Starts as an empty array rather than null when no value is set.
    /// </summary>
    public Impacts[] Impacts { get; set; } = [];
}

public class Rule : IWithImpacts
{
    public required string Key { get; set; }
    public required string Name { get; set; }
    public required string LangName { get; set; }
    public Impacts[] Impacts { get; set; } = [];
}
