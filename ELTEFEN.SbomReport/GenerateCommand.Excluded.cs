/*
 * Reads each scan-result JSON file named in the settings and renders PDFs through DocumentRequest.
 * It makes one PDF per report, or one covering all reports when merging. Reports whose JSON is
 * null are dropped.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Spectre.Console.Cli;
using System.ComponentModel;
using System.Text.Json;
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared;

namespace ELTEFEN.SbomReport;

internal class GenerateCommand : AsyncCommand<GenerateSettings>
{
    public override async Task<int> ExecuteAsync(CommandContext context, GenerateSettings settings, CancellationToken cancellationToken)
    {
        // Creates the output file's parent folder before any PDF is written there.
        var dir = Path.GetDirectoryName(settings.OutputFile);
        if (!string.IsNullOrEmpty(dir))
        {
            Directory.CreateDirectory(dir);
        }

        var reports = new List<DependencyCheckReport>();
        foreach (var projectPath in settings.Projects)
        {
            using var stream = File.OpenRead(projectPath);
            // The web defaults match property names case-insensitively. Each stream is disposed at
            // the end of its loop iteration.
            var report = await JsonSerializer.DeserializeAsync<DependencyCheckReport>(stream, JsonSerializerOptions.Web, cancellationToken);
            if (report != null)
            {
                reports.Add(report);
            }
        }
        
        QuestPDF.Settings.License = LicenseType.Professional;
        QuestPDF.Settings.UseEnvironmentFonts = false;
 
        IEnumerable<DependencyCheckReport[]> batches;
        // Without merging, each report is its own one-element batch. With merging, all reports
        // share one batch, so even an empty list yields one document.
        if (!settings.MergeReports)
        {
            batches = reports.Select(r => new[] { r });
        }
        else
        {
            batches = [[.. reports]];
        }

        foreach (var reportRequest in batches.Select(r => new DocumentRequest(r, settings)))
        {
            reportRequest.CreateDocument().GeneratePdf(reportRequest.OutputFile);
            Console.WriteLine(reportRequest.OutputFile);
        }
        
        return 0;
    }
}
