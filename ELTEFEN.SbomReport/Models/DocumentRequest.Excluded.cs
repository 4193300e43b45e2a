/*
 * Collects the packages and vulnerability issues of several dependency-check reports into one
 * request and renders them as a PDF. The constructor derives the report reference and output path,
 * then merges every report's packages into a set and groups its issues by affected file name.
 * CreateDocument passes a body builder and a footer builder to the wrapped CqDocument: a summary
 * table first, then one detail section per affected file, then the package list. The section
 * components receive this request and read its public fields, so the grouping must be complete
 * before CreateDocument is called.
 */
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using ELTEFEN.Shared;
using ELTEFEN.SbomReport.PdfComponents;
using QuestPDF.Fluent;

namespace ELTEFEN.SbomReport.Models;

internal class DocumentRequest
{
  public readonly ImmutableArray<string> Projects;
  public readonly string Reference;
  public readonly string OutputFile;
  /// <summary>
  /// Sorted by file name, so detail sections render in key order, each holding every issue from all
  /// projects that names that file.
  /// </summary>
  public readonly SortedDictionary<string, List<DependencyCheckIssue>> DependencyIssues = [];
  public readonly HashSet<PackageReference> Packages = new(new PackageReference.EqualityComparer());
  public readonly GenerateSettings Settings;

  private readonly CqDocument _document;

  public DocumentRequest(IEnumerable<DependencyCheckReport> reports, GenerateSettings settings)
  {
    Settings = settings;
    Projects = [..reports.Select(static r => r.Name)];
    // A date stamp plus, only when exactly one project is given, its trimmed upper-cased name with
    // spaces turned into hyphens; a project "my app" adds "-MY-APP", while several projects add
    // nothing.
    Reference = $"{DateTime.Now:yyyyddMM}-ELTEFEN-SBOM-REVUE{(Projects.Length == 1 ? "-"+Projects.First().Trim().ToUpperInvariant().Replace(' ', '-') : "")}";
    // The configured output file is a format string whose {0} placeholder receives the reference.
    OutputFile = string.Format(settings.OutputFile, Reference);
    _document = new (Reference, "ANALYSE DES DÉPENDANCES", Settings.ColorPalette, Projects.AsSpan().ToArray(), Settings.ExtraColumns);

    foreach (var report in reports)
    {
      foreach (var package in report.GetPackages())
      {
        Packages.Add(package);
      }
      foreach (var issue in report.GetIssuesAndFalsePositives(report.Name, settings.MaxDescriptionLength))
      {
        // Creates the list the first time a file name appears, so issues from later reports with
        // the same file name join that list.
        if (!DependencyIssues.ContainsKey(issue.FileName))
        {
          DependencyIssues[issue.FileName] = [];
        }
        DependencyIssues[issue.FileName].Add(issue);
      }
    }
  }

  public ColorPalette ColorPalette => Settings.ColorPalette;

  public Document CreateDocument() {
    return _document.Create(
      body => {
        body.Item().Component(new SummaryTable(this));
       
        if(DependencyIssues.Keys.Count > 0){
          // With more than three affected files the details start on a fresh page; otherwise only
          // 20 points of padding separate them from the summary.
          if (DependencyIssues.Count > 3)
          {
            body.Item().PageBreak();
          }
          else
          {
            body.Item().PaddingBottom(20);
          }
          body.Item().Column(spacedContent =>
          {
            spacedContent.Spacing(20);
            foreach (var dependency in DependencyIssues.Keys)
            {
              spacedContent.Item().Component(new DependencyDetailSection(this, dependency));
            }
          });
        }
        if (Packages.Count > 0)
        {
          // The package list always starts on its own page.
          body.Item().PageBreak();
          body.Item().Component(new PackageListSection(this));
        }
      },
      footer => {
        footer.DefaultTextStyle(s => s.FontSize(9));
        footer.Span("Rapport d'analyse effectué avec ");
        footer.Hyperlink("OWASP Dependency-Check", "https://owasp.org/projects/dependency-check")
              .FontColor(ColorPalette.Info.Background)
              .Underline();
      });
  }
}


public class PackageReference
{
  /// <summary>
  /// Accepts an optional "pkg:type/" prefix, a name that cannot contain '@', and an optional
  /// version after the first '@'.
  /// </summary>
  readonly static System.Text.RegularExpressions.Regex Package = new System.Text.RegularExpressions.Regex(@"^(?:pkg:(?<type>[^/]+)/)?(?<name>[^@]+)(?:@(?<version>.+))?$", System.Text.RegularExpressions.RegexOptions.Compiled);
    /// <summary>
    /// A missing version still yields a trailing '@'.
    /// </summary>
    public string Id => Name + "@"+Version;
    public string? Type { get; set; }
    required public string Name { get; set; }
    public string? Version { get; set; }
    public static PackageReference Parse(string value)        
    {
        var m = Package.Match(value);
        if (!m.Success)
        {
          throw new FormatException($"Invalid package format: {value}");
        }
        string? version = null;
        if (m.Groups["version"].Success)
        {
          version = m.Groups["version"].Value;
          while (version.EndsWith(".0", StringComparison.Ordinal)) version = version[..^2]; 
        }
        var type = m.Groups["type"].Success ? m.Groups["type"].Value : null;
        var name = m.Groups["name"].Value;
        return new PackageReference
        {
            Type = type,
            Name = name,
            Version = version
        };
    }
    public class EqualityComparer: System.Collections.Generic.EqualityComparer<PackageReference>
    {
      public override bool Equals(PackageReference? x, PackageReference? y)
      {
        // Two references are equal when their Id strings match, so equal names with the same
        // normalized version collide; two nulls compare equal.
        return string.Equals(x?.Id, y?.Id);
      }

      public override int GetHashCode([DisallowNull] PackageReference obj)
      {
        return obj.Id.GetHashCode();
      }
    }
}
