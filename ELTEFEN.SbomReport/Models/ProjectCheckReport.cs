/*
 * Turns one dependency-check vulnerability entry into a DependencyCheckIssue for the report.
 * ToIssue strips unsupported symbol characters from the file and vulnerability names, maps the
 * severity and builds a short comment from whichever descriptive data is present. Severity comes
 * from the textual level when it is recognized, otherwise from the CVSS v3 base score. The comment
 * falls back from the description to the CWE list, then to the score, then to the vulnerability
 * name.
 */
using System.Text.RegularExpressions;
using ELTEFEN.Shared.Models;

namespace ELTEFEN.SbomReport.Models;

/// <summary>Dependency check project file listinf a describe as project info with name.</summary>
public sealed class ProjectInfo
{
    /// <example>Results.Test</example>
    public string? Name { get; set; }
}



/// <summary>Dependency check project reporting a vilnerable reference with a severity</summary>
public sealed class VulnerabilityDto
{
  // Removes emoji/symbol codepoints
  private static readonly Regex Unsupported = new(@"[\p{So}\p{Cn}\p{Co}]", RegexOptions.Compiled);

  /// <summary>Vulnerability name (id)</summary>
  /// <example>CVE-2026-1001</example>
  public string? Name { get; set; }
  /// <summary>Simplified severity levels</summary>
  /// <example>High</example>
  public string? Severity { get; set; }
  /// <summary>Relates the vulnerability</summary>
  public string? Description { get; set; } // "description"
  /// <summary>Cvssv3 score reference</summary>
  public Cvssv3? Cvssv3 { get; set; }
  /// <summary>Vulnerability possible weakenesses</summary>
  public List<string>? Cwes { get; set; } // some payloads have "cwes": []

  /// <summary>Pour stocker un riche commantaire tel que fourni par le client avec leur référence à l'origine de l'exception.</summary>
  public string? Notes { get; set; }

  /// <summary>
  /// Blank or fully stripped names become empty strings; the false-positive flag and notes are
  /// copied as given.
  /// </summary>
  public DependencyCheckIssue ToIssue(string fileName, string projectId, int? maxDescriptionLength, bool falsePositive = false)
    => new ()
    {
      Key = $"{fileName}|{Name}",
      Project = projectId,
      Component = fileName,
      Rule = $"owasp:{Name}",
      Message = "",
      FileName = Sanitize(fileName) is {Length:>0} sFileName ? sFileName : "",
      Reference = Sanitize(Name) is {Length: >0} sName ? sName : "",
      ReferenceComment = BuildComment(maxDescriptionLength),
      Impacts = [new() { SoftwareQuality = SoftwareQuality.SECURITY, Severity = MapSeverity() }],
      FalsePositive = falsePositive,
      Notes = Notes
    };


  /// <summary>Clean a potential title to avoif strange quetspdf bugs</summary>
  static string? Sanitize(string? s) => Unsupported.Replace(s ?? "", "").Trim();

  public Severity MapSeverity()
  {
    //Priorité à Dependency-Check CVSS baseSeverity
    var baseSeverity = (Severity
                        ?? Cvssv3?.BaseSeverity)
                       ?.ToUpperInvariant();

    // Only the first non-null text is tested, so a Severity of "UNKNOWN" is not replaced by the
    // CVSS base severity and falls through to the score.
    if (baseSeverity is "CRITICAL") return ELTEFEN.Shared.Models.Severity.BLOCKER;
    if (baseSeverity is "HIGH") return ELTEFEN.Shared.Models.Severity.HIGH;
    if (baseSeverity is "MEDIUM" or "MODERATE") return ELTEFEN.Shared.Models.Severity.MEDIUM;
    if (baseSeverity is "LOW") return ELTEFEN.Shared.Models.Severity.LOW;

    //sinon fallback CVSS score
    var score = Cvssv3?.BaseScore;
    // A score of 7.5 maps to HIGH, 9.0 to BLOCKER, 4.0 to MEDIUM, and exactly 0 to INFO.
    if (score is { } v)
    {
      return v >= 9.0 ? ELTEFEN.Shared.Models.Severity.BLOCKER
        : v >= 7.0 ? ELTEFEN.Shared.Models.Severity.HIGH
        : v >= 4.0 ? ELTEFEN.Shared.Models.Severity.MEDIUM
        : v > 0.0 ? ELTEFEN.Shared.Models.Severity.LOW
        : ELTEFEN.Shared.Models.Severity.INFO;
    }

    // With neither a recognized level nor a score the issue is Info.
    return ELTEFEN.Shared.Models.Severity.INFO;
  }

  /// <summary>
  /// Comment used to clarify the vulnerability
  /// </summary>
  /// <example>Improper Neutralization of Special Elements used in a SQL Command ('SQL Injection')</example>
  string BuildComment(int? MaxDescriptionLength)
  {
    //1) description if available
    var desc = Sanitize(Description);
    // A null or zero limit keeps the whole description.
    if (desc is {Length:>0})
      return  !MaxDescriptionLength.HasValue || MaxDescriptionLength==0 ? desc : Truncate(desc, MaxDescriptionLength.Value);

    //2) cwes ids when available
    if (Cwes is { Count: > 0 })
      return $"Category: {string.Join(", ", Cwes)}";

    //3) score if available
    var score = Cvssv3?.BaseScore;
    // Invariant culture keeps the decimal point, so 7.5 prints "CVSS Score: 7.5" whatever the
    // machine locale.
    if (score is {} v) return $"CVSS Score: {v.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)}";

    return $"Reference: {(Sanitize(Name) is {Length:>0} sName ? sName : "unknown")}";
  }

  private static string Truncate(string s, int MaxDescriptionLength)
  {
    if (s.Length <= MaxDescriptionLength) return s;
    var cut = s.Substring(0, MaxDescriptionLength);
    // Cuts back to the last space inside the limit: "alpha beta gamma" with 12 gives "alpha beta
    // g", then "alpha beta", then "alpha beta…"; with no space after the first character the text
    // is hard-cut at the limit.
    var lastSpace = cut.LastIndexOf(' ');
    if (lastSpace > 0) cut = cut.Substring(0, lastSpace);
    // Trailing dots, commas and spaces are removed so the ellipsis does not follow punctuation.
    return cut.TrimEnd('.', ',', ' ') + "…";
  }
}
