/*
 * Parses package identifiers of the form "pkg:type/name@version", where the type prefix and the
 * version are optional, and compares references by name and version only.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace ELTEFEN.SbomReport.Models;

public class PackageReference
{
    /// <summary>
    /// With no version, this yields "name@".
    /// </summary>
    public string Id => $"{Name}@{Version}";
    public string? Type { get; set; }
    public required string Name { get; set; }
    public string? Version { get; set; }

    private static readonly Regex Package = new(@"^(?:pkg:(?<type>[^/]+)/)?(?<name>[^@]+)(?:@(?<version>.+))?$",
        RegexOptions.Compiled);

    public static PackageReference Parse(string value)
    {
        var m = Package.Match(value);
        if (!m.Success)
            throw new FormatException("Invalid package format: " + value);

        string? version = null;
        if (m.Groups["version"].Success)
        {
            version = m.Groups["version"].Value;
            while (version.EndsWith(".0"))
                version = version[..^2];
        }

        return new PackageReference
        {
            Type = m.Groups["type"].Success ? m.Groups["type"].Value : null,
            Name = m.Groups["name"].Value,
            Version = version
        };
    }

    public class EqualityComparer : EqualityComparer<PackageReference>
    {
        /// <summary>
        /// Type is ignored, so the same name and version under different types are equal.
        /// </summary>
        public override bool Equals(PackageReference? x, PackageReference? y)
            => string.Equals(x?.Id, y?.Id);

        public override int GetHashCode([DisallowNull] PackageReference obj)
            => obj.Id.GetHashCode();
    }
}
