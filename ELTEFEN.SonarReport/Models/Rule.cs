/*
 * A rule with a key, name, language name and impacts, used as one row in the rules table.
 */
using ELTEFEN.Shared;

namespace ELTEFEN.SonarReport.Models;
public class Rule : IWithImpacts
{
    public required string Key { get; set; }
    public required string Name { get; set; }
    public required string LangName { get; set; }
    public Impacts[] Impacts { get; set; } = [];
}
