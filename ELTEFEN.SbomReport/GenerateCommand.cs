/*
 * Gathers dependency-check issues from Sonar security issues and from JSON report files, collects
 * packages from those files only, then renders one PDF per project or a single merged PDF. Issues
 * and packages from every source go into shared collections, and each DocumentRequest receives all
 * of them with its own batch of project keys. The output folder is created first. When Sonar
 * projects are given without a URI the command returns 1 before fetching anything; otherwise it
 * returns 0 after every file is written.
 */
using System.Collections.Immutable;
using System.ComponentModel;
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Services;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Spectre.Console;
using Spectre.Console.Cli;

namespace ELTEFEN.SbomReport;

internal class GenerateCommand : AsyncCommand<GenerateSettings>
{
    public override async Task<int> ExecuteAsync(CommandContext context, GenerateSettings settings, CancellationToken cancellationToken)
    {
        string? dir = Path.GetDirectoryName(settings.OutputFile);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }

        List<DependencyCheckIssue> allIssues = [];
        // Duplicates, as judged by PackageReference.EqualityComparer, are kept once, so a package
        // listed in several reports appears a single time.
        HashSet<PackageReference> allPackages = new(new PackageReference.EqualityComparer());

        if (settings.SonarProjects.Count > 0)
        {
            // The URI is only required when Sonar projects are requested; runs that use report
            // files alone skip this check.
            if (settings.SonarUri is null)
            {
                Console.WriteLine("Sonar URI is missing");
                return 1;
            }

            using SonarClient client = new(settings.SonarUri, settings.SonarToken);

            foreach (Shared.Models.Issue issue in await client.FetchSecurityIssues(settings.SonarProjects.Keys, cancellationToken))
            {
                // Issues that TryParse rejects are skipped without any message.
                if (DependencyCheckIssue.TryParse(issue, out var result, settings.MaxDescriptionLength))
                {
                    allIssues.Add(result);
                }
            }
        }

        foreach (KeyValuePair<string, string> project in settings.FileProjects)
        {
            using FileStream stream = File.OpenRead(project.Key);
            DependencyCheckReport? report = await System.Text.Json.JsonSerializer.DeserializeAsync<DependencyCheckReport>(stream, System.Text.Json.JsonSerializerOptions.Web, cancellationToken);

            if (report is not null)
            {
                // The file path key is passed to GetIssues. A report that deserializes to null
                // contributes neither issues nor packages.
                allIssues.AddRange(report.GetIssues(project.Key, settings.MaxDescriptionLength));

                if (settings.ShowFalsePositives)
                {
                    // False positives join the same list as real issues, so later grouping treats
                    // both alike.
                    allIssues.AddRange(report.GetFalsePositives(project.Key, settings.MaxDescriptionLength));
                }

                if (settings.ListPackages)
                {
                    foreach (PackageReference package in report.GetPackages())
                    {
                        allPackages.Add(package);
                    }
                }
            }
        }

        QuestPDF.Settings.License = LicenseType.Professional;
        QuestPDF.Settings.UseEnvironmentFonts = false;

        // Merging gives one batch holding every project key, so one PDF; otherwise each key gets
        // its own batch. With keys A, B and C that is [[A,B,C]] versus [[A],[B],[C]]. With no
        // keys, merging still yields one document while separate mode yields none.
        string[][] batches = settings.MergeReports
            ? [[.. settings.AllProjects.Keys]]
            : settings.AllProjects.Keys.Select(k => new[] { k }).ToArray();

        // Every request receives the full issue list and package set; the request itself keeps
        // only issues whose project is in its batch.
        foreach (DocumentRequest request in batches.Select(projects => new DocumentRequest(projects, allIssues, allPackages, settings)))
        {
            request.CreateDocument().GeneratePdf(request.OutputFile);
            Console.WriteLine(request.OutputFile);
        }

        return 0;
    }
}
