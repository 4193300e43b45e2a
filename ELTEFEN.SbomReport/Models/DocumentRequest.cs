/*
 * Prepares one dependency PDF for a batch of project keys: it maps the keys to display names,
 * groups the batch's issues by affected file, freezes the package list, and derives the report
 * reference and output path. CreateDocument then lays out a summary table, the per-file detail
 * sections and the package list, followed by a footer link. The section components read this
 * request's public fields, so everything is computed in the constructor before CreateDocument
 * runs.
 */
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using QuestPDF.Fluent;
using ELTEFEN.Shared.Services;
using ELTEFEN.SbomReport.PdfComponents;
using ELTEFEN.Shared.Models;

namespace ELTEFEN.SbomReport.Models;

internal class DocumentRequest
{
    public readonly ImmutableSortedDictionary<string, string> Projects;

    public readonly ImmutableSortedDictionary<string, ImmutableArray<DependencyCheckIssue>> DependencyIssues;

    public readonly ImmutableArray<PackageReference> Packages;

    public readonly string Reference;

    public readonly string OutputFile;

    public readonly GenerateSettings Settings;

    public ColorPalette ColorPalette => Settings.ColorPalette;

    public DocumentRequest(string[] projects, IEnumerable<DependencyCheckIssue> allIssues,
        IEnumerable<PackageReference> allPackages,
        GenerateSettings settings)
    {
        Settings = settings;
        // Throws if a batch key is missing from AllProjects.
        Projects = projects.ToImmutableSortedDictionary(p => p, p => settings.AllProjects[p]);

        // Only issues whose Project is in this batch are kept; groups are sorted by file name, so
        // detail sections render in that order.
        DependencyIssues = allIssues
            .Where(i => projects.Contains(i.Project))
            .GroupBy(i => i.FileName)
            .ToImmutableSortedDictionary(i => i.Key, i => i.ToImmutableArray());

        // Merged output gets no project suffix; otherwise the first project's display name is
        // upper-cased and appended directly, e.g. "api" gives the date stamp, then
        // "ELTEFEN-SBOM-REVUE-API". The date pattern puts day before month and has no separator
        // after it.
        Reference = DateTime.Now.ToString("yyyyddMM")
                    + (settings.MergeReports ? "ELTEFEN-SBOM-REVUE" : "ELTEFEN-SBOM-REVUE-" + settings.AllProjects[projects[0]].ToUpperInvariant());

        // Packages are not filtered by batch, so every document lists all collected packages.
        Packages = ImmutableCollectionsMarshal.AsImmutableArray(allPackages.ToArray());

        // The configured output file is a format string whose {0} placeholder receives the
        // reference.
        OutputFile = string.Format(settings.OutputFile, Reference);

        // Display names go to the document header in key order.
        _document = new CqDocument(Reference, "ANALYSE DES DÉPENDANCES", Settings.ColorPalette, Projects.Values.ToArray(), Settings.ExtraColumns);
    }

    private readonly CqDocument _document;

    public Document CreateDocument() => _document.Create(body =>
    {
        body
            .Item()
            .Component(new SummaryTable(this));

        // Detail for each
        if (Settings.Overview is false && DependencyIssues.Count > 0)
        {
            // More than three affected files start the details on a fresh page; otherwise 20
            // points of padding separate them from the summary.
            if (DependencyIssues.Count > 3)
                body.Item().PageBreak();
            else
                body.Item().PaddingBottom(20);

            body.Item().Column(spacedContent =>
            {
                spacedContent.Spacing(20);

                foreach (var file in DependencyIssues.Keys)
                {
                    spacedContent.Item().Component(new DependencyDetailSection(this, file));
                }
            });

            // Packages
            if (Packages.Length > 0)
            {
                // The package list is nested inside the detail condition, so it renders only when
                // detail sections do, and then always on its own page.
                body.Item().PageBreak();
                body.Item().Component(new PackageListSection(this));
            }
        }
    }, footer =>
    {
        footer.DefaultTextStyle(s => s.FontSize(9));
        footer.Span("Rapport d'analyse effectué avec ");
        footer.Hyperlink("OWASP Dependency-Check", "https://owasp.org/projects/dependency-check")
            .FontColor(ColorPalette.Info.Background)
            .Underline();
    });
}
