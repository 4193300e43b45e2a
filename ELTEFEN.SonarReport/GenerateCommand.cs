/*
 * Fetches a language's rules and the configured projects' security issues from a Sonar server,
 * then renders one PDF per project key. Each request receives the full rule and issue arrays and
 * filters them itself. The command returns 1 without a server URI and 0 after all files are
 * written.
 */
using ELTEFEN.SonarReport.Models;
using ELTEFEN.Shared.Models;
using ELTEFEN.Shared.Services;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Spectre.Console.Cli;

namespace ELTEFEN.SonarReport;

internal class GenerateCommand : AsyncCommand<GenerateSettings>
{
    public override async Task<int> ExecuteAsync(CommandContext context, GenerateSettings settings, CancellationToken cancellationToken)
    {
        // Ensure output directory exists
        var outputDirectory = Path.GetDirectoryName(settings.OutputFile);
        if (!string.IsNullOrEmpty(outputDirectory))
            Directory.CreateDirectory(outputDirectory);

        if (settings.SonarUri is null)
        {
            Console.WriteLine("Sonar URI is missing");
            return 1;
        }

        Rule[] rules;
        Issue[] issues;
        // Both downloads finish and the client is disposed before any PDF is built.
        using (SonarClient client = new(settings.SonarUri, settings.SonarToken))
        {
            rules = await client.FetchLanguagesRules(settings.Language, cancellationToken);
            issues = await client.FetchSecurityIssues(settings.Projects.Keys, cancellationToken);
        }

        // QuestPDF needs a license type set before the first document is generated.
        QuestPDF.Settings.License = LicenseType.Community;
        QuestPDF.Settings.UseEnvironmentFonts = false;

        foreach (var documentRequest in settings.Projects.Keys.Select(project => new DocumentRequest([project], rules, issues, settings)))
        {
            documentRequest.CreateDocument().GeneratePdf(documentRequest.OutputFile);
            Console.WriteLine(documentRequest.OutputFile);
        }

        return 0;
    }
}
