/*
 * Runs the dependency report end to end, as a user would, on the dependency-check JSON files in
 * the test Data folder, and checks the words of the PDFs it writes. Each test makes its own
 * OutputFolder and passes its arguments through CommandApp. The helper adds -o aimed at that
 * folder, and the test expects exit code 0. It then reads the PDF text, where PdfPig words are
 * joined by single spaces, so a table row reads as one spaced line.
 */
using ELTEFEN.SbomReport;
using Spectre.Console.Cli;

namespace ELTEFEN.Tests;

/// <summary>Jobs 1 to 6: the dependency report from dependency-check JSON files, as a user runs it.</summary>
public class SbomReportJobTests
{
    /// <summary>
    /// A --from-file value is a report path, then =NAME. The tests show NAME upper-cased in the PDF
    /// file name and as "Application NAME" in the text.
    /// </summary>
    private static readonly string Portail = OutputFolder.Data("dependency-check-report.json") + "=Portail";
    private static readonly string Intranet = OutputFolder.Data("intranet-report.json") + "=Intranet";

    /// <summary>
    /// Appends -o with the folder's {0}.pdf pattern after each test's own arguments, so every PDF
    /// lands in that test's temporary folder.
    /// </summary>
    private static int Run(OutputFolder output, params string[] args)
        => new CommandApp<GenerateCommand>().Run([.. args, "-o", output.Pattern]);

    [Fact]
    public void FromFile_WritesOnePdfPerProject_WithSummaryDetailsAndExtraRows()
    {
        using var output = new OutputFolder();

        // Without --merge, two reports give two PDFs, one per project. The --extra-column
        // NAME=VALUE pair shows up as the row "Auditeur Alice Martin".
        Assert.Equal(0, Run(output, "--from-file", Portail, "--from-file", Intranet, "--extra-column", "Auditeur=Alice Martin"));

        Assert.Equal(2, output.Files.Length);
        var portail = Assert.Single(output.Files, f => f.EndsWith("ELTEFEN-SBOM-REVUE-PORTAIL.pdf"));
        var text = OutputFolder.Text(portail);
        Assert.Contains("ANALYSE DES DÉPENDANCES", text);
        Assert.Contains("Application Portail", text);
        Assert.Contains("Auditeur Alice Martin", text);
        Assert.Contains("Dépendence Sévérité Nb CVE", text);
        Assert.Contains("log4j-core-2.14.1.jar ÉLÉVÉE 2", text);
        Assert.Contains("jquery-3.4.0.js MOYENNE 1", text);
        Assert.Contains("CVE-2021-44228 ÉLÉVÉE JNDI lookups in log messages", text);
        Assert.Contains("CVE-2021-44832 MOYENNE Category: CWE-20, CWE-74", text);
        // Without --merge there is no Projet(s) column, and without --false-positives there is no
        // FAUX-POSITIF mark. spring-web only shows up in the merged test, under Intranet, and
        // guava only on the --list-packages page.
        Assert.DoesNotContain("Projet(s)", text);
        Assert.DoesNotContain("guava", text);
        Assert.DoesNotContain("FAUX-POSITIF", text);
        Assert.DoesNotContain("spring-web", text);
    }

    [Fact]
    public async Task FromFile_WithAPlainFileNameAsOutput_WritesInTheCurrentFolder()
    {
        using var output = new OutputFolder();

        // RunHere makes the folder the current directory, so the plain {0}.pdf pattern resolves
        // there. RunAsync is used because RunHere takes a delegate that returns a Task.
        Assert.Equal(0, await output.RunHere(() => new CommandApp<GenerateCommand>().RunAsync(["--from-file", Portail, "-o", "{0}.pdf"])));

        Assert.EndsWith("ELTEFEN-SBOM-REVUE-PORTAIL.pdf", Assert.Single(output.Files));
    }

    [Fact]
    public void Merge_WritesOnePdfForAllProjects_WithProjectColumn()
    {
        using var output = new OutputFolder();

        // --merge writes one PDF with no project suffix and adds a Projet(s) column. Merged counts
        // cover both projects, so log4j-core shows 3 where Portail alone shows 2.
        Assert.Equal(0, Run(output, "--from-file", Portail, "--from-file", Intranet, "--merge"));

        var text = OutputFolder.Text(Assert.Single(output.Files));
        Assert.EndsWith("ELTEFEN-SBOM-REVUE.pdf", output.Files[0]);
        Assert.Contains("Applications Portail - Intranet", text);
        Assert.Contains("Projet(s)", text);
        Assert.Contains("log4j-core-2.14.1.jar ÉLÉVÉE 3 Portail - Intranet", text);
        Assert.Contains("spring-web-5.3.0.jar ÉLÉVÉE 1 Intranet", text);
        Assert.Contains("jquery-3.4.0.js MOYENNE 1 Portail", text);
    }

    [Fact]
    public void Overview_ShowsTheSummaryTableAlone()
    {
        using var output = new OutputFolder();

        // --overview cuts the document to one page holding the summary table only. It also
        // outweighs --list-packages, whose page title must be absent.
        Assert.Equal(0, Run(output, "--from-file", Portail, "--overview", "--list-packages"));

        var pages = OutputFolder.Pages(Assert.Single(output.Files));
        Assert.Single(pages);
        Assert.Contains("commons-text-1.9.0.jar ÉLÉVÉE 1", pages[0]);
        Assert.DoesNotContain("Commentaire", pages[0]);
        Assert.DoesNotContain("CVE-2021-44228", pages[0]);
        Assert.DoesNotContain("Toutes les dépendances", pages[0]);
    }

    [Fact]
    public void FalsePositives_AreMarkedWithTheirNotesAndCounted()
    {
        using var output = new OutputFolder();

        // With --false-positives the count reads "2 (1)*", with the bracketed figure explained by
        // the starred footnote, and CVE-2021-45105 is listed with its note text. CVE-2021-45046
        // must still stay out of the PDF.
        Assert.Equal(0, Run(output, "--from-file", Portail, "--false-positives"));

        var text = OutputFolder.Text(Assert.Single(output.Files));
        Assert.Contains("log4j-core-2.14.1.jar ÉLÉVÉE 2 (1)*", text);
        Assert.Contains("* nombre de faux-positifs", text);
        Assert.Contains("CVE-2021-45105 ÉLÉVÉE Lookups are disabled by configuration.", text);
        Assert.Contains("FAUX-POSITIF", text);
        Assert.DoesNotContain("CVE-2021-45046", text);
    }

    [Fact]
    public void ListPackages_AddsThePackagePage_WithoutTrailingZeros()
    {
        using var output = new OutputFolder();

        Assert.Equal(0, Run(output, "--from-file", Portail, "--list-packages"));

        // The package page is the last one, and versions lose trailing zero parts: commons-text
        // 1.9.0 shows as 1.9. The trailing space in the expected strings stops a longer version
        // from matching.
        var last = OutputFolder.Pages(Assert.Single(output.Files))[^1];
        Assert.Contains("Toutes les dépendances Nom Version", last);
        Assert.Contains("org.apache.logging.log4j/log4j-core 2.14.1", last);
        Assert.Contains("org.apache.commons/commons-text 1.9 ", last);
        Assert.Contains("com.google.guava/guava 30 ", last);
        Assert.Contains("jquery 3.4 ", last);
    }

    [Fact]
    public void MaxDescription_CutsDescriptionsAtASpaceWithAnEllipsis()
    {
        using var output = new OutputFolder();

        // A 40-character cap cuts the description back to a space and ends it with an ellipsis, so
        // the later words must be gone.
        Assert.Equal(0, Run(output, "--from-file", Portail, "--max-description", "40"));

        var text = OutputFolder.Text(Assert.Single(output.Files));
        Assert.Contains("CVE-2022-42889 ÉLÉVÉE String interpolation with default…", text);
        Assert.DoesNotContain("lookups may run", text);
    }
}
