/*
 * Turns parsed settings into PDF files. The command prepares the output directory and checks the
 * server URI. It then downloads every matching rule and open issue in two calls, and builds one
 * DocumentRequest per project key. Each request receives the full rule and issue arrays and
 * renders its own PDF. The command returns 1 when no URI is given and 0 after all files are
 * written.
 */
using System.Diagnostics.CodeAnalysis;
using ELTEFEN.Shared;
using ELTEFEN.SonarReport.Models;
using QuestPDF;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

internal class GenerateCommand : AsyncCommand<GenerateSettings>
{
    public override async Task<int> ExecuteAsync([NotNull] CommandContext context, [NotNull] GenerateSettings settings, CancellationToken cancellationToken)
    {
        string? outputDirectory = Path.GetDirectoryName(settings.OutputFile);
        if (!string.IsNullOrEmpty(outputDirectory))
            Directory.CreateDirectory(outputDirectory);

        if (settings.SonarUri is null)
        {
            Console.WriteLine("Sonar URI is missing");
            return 1;
        }

        Rule[] rules;
        Issue[] issues;

        // Both downloads finish and the client is disposed before any PDF is built, so rendering
        // never holds a connection open.
        using (SonarClient client = new(settings.SonarUri, settings.SonarToken))
        {
            rules = await client.FetchLanguagesRules(settings.Language, cancellationToken);
            issues = await client.FetchSecurityIssues(settings.Projects.Keys, cancellationToken);
        }

        // QuestPDF needs a license type set before the first document is generated.
        Settings.License = LicenseType.Community;
        Settings.UseEnvironmentFonts = false; //cross-platform

        // Each request gets a one-element project list together with the shared rules, issues and
        // settings.
        foreach (DocumentRequest request in settings.Projects.Keys.Select(project => new DocumentRequest([project], rules, issues, settings)))
        {
            request.CreateDocument().GeneratePdf(request.OutputFile);
            Console.WriteLine(request.OutputFile);
        }

        return 0;
    }
}
