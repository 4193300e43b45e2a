/*
 * Prepares one code-analysis PDF for a set of project keys. The constructor drops excluded rules
 * and the issues they raised, groups the remaining issues by project, and counts them per severity
 * for the chart. CreateDocument shows a success card when no severity was counted, otherwise a
 * severity chart and issue table, and in both cases ends with the rules table on a new page.
 */
using System.Collections.Immutable;
using QuestPDF.Fluent;
using ELTEFEN.Shared.Services;
using ELTEFEN.Shared.Models;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.PdfComponents;

namespace ELTEFEN.SonarReport.Models;

internal class DocumentRequest
{
    public readonly ImmutableSortedDictionary<string, string> Projects;

    public readonly ImmutableArray<Rule> Rules;

    public readonly ImmutableSortedDictionary<string, ImmutableArray<Issue>> CodeIssues;

    /// <summary>
    /// Issues whose GetSeverity returns null are removed by OfType and not counted, so this can be
    /// empty while CodeIssues still holds issues.
    /// </summary>
    public readonly ImmutableSortedDictionary<Severity, int> SeverityGroups;

    public readonly string Reference;

    public readonly string OutputFile;

    public readonly GenerateSettings Settings;

    public ColorPalette ColorPalette => Settings.ColorPalette;

    public DocumentRequest(string[] projects, Rule[] rules, Issue[] issues, GenerateSettings settings)
    {
        Settings = settings;
        // Throws if a key is missing from settings.Projects.
        Projects = projects.ToImmutableSortedDictionary(p => p, p => settings.Projects[p]);

        // An excluded rule key removes both the rule here and every issue raised by it below.
        Rules = [.. rules.Where(r => !settings.Exclude.Contains(r.Key))];

        CodeIssues = issues
            .Where(i => projects.Contains(i.Project) && !settings.Exclude.Contains(i.Rule))
            .GroupBy(i => i.Project)
            .ToImmutableSortedDictionary(g => g.Key, g => g.ToImmutableArray());

        // Most severe first
        SeverityGroups = CodeIssues.Values
            .SelectMany(i => i)
            .Select(i => i.GetSeverity())
            .OfType<Severity>()
            .GroupBy(s => s)
            .ToImmutableSortedDictionary(g => g.Key, g => g.Count(), Comparer<Severity>.Create((a, b) => b.CompareTo(a)));

        // Always appends the first project's upper-cased display name; the date pattern puts day
        // before month with no separator after it.
        Reference = DateTime.Now.ToString("yyyyddMM") + "ELTEFEN-SONAR-REVUE-" + settings.Projects[projects[0]].ToUpperInvariant();

        OutputFile = string.Format(settings.OutputFile, Reference);

        _document = new CqDocument(Reference, "ANALYSE DU CODE", Settings.ColorPalette, Projects.Values.ToArray(), Settings.ExtraColumns);
    }

    private readonly CqDocument _document;

    public Document CreateDocument() => _document.Create(body =>
    {
        // Decided by the severity counts, not by CodeIssues, so issues without a severity still
        // lead to the success card.
        if (SeverityGroups.IsEmpty)
        {
            body.Item().Component(new SuccessCard("L'analyse n'a trouvé aucune vulnérabilité dans le code.", ColorPalette));
        }
        else
        {
            body.Item().PaddingBottom(20).Component(new SeverityChart(this));
            body.Item().Component(new CodeIssuesTable(this));
        }

        // Rules
        body.Item().PageBreak();
        // Rendered in every document, after a page break, whether or not any issue was found.
        body.Item().Component(new RulesTable(this));
    }, footer =>
    {
        footer.DefaultTextStyle(s => s.FontSize(9));
        footer.Span("Rapport d'analyse effectué avec ");
        footer.Hyperlink("SonarQube", "https://www.sonarsource.com/products/sonarqube")
            .FontColor(ColorPalette.Info.Background)
            .Underline();
    });
}
