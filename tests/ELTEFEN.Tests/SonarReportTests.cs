using ELTEFEN.Shared.Models;
using ELTEFEN.SonarReport;
using ELTEFEN.SonarReport.Extensions;
using ELTEFEN.SonarReport.Models;
using Spectre.Console.Cli;

namespace ELTEFEN.Tests;

/// <summary>Jobs 9 to 12: the code security review report from the server, and its rules.</summary>
public class SonarReportTests : IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync before any test body runs, which is why it starts as null!.
    /// </summary>
    private SonarStandIn _server = null!;

    public async Task InitializeAsync() => _server = await SonarStandIn.StartAsync(OutputFolder.Data("sonar-data.json"));

    public async Task DisposeAsync() => await _server.DisposeAsync();

    private Task<int> Run(OutputFolder output, params string[] args)
        => new CommandApp<GenerateCommand>().RunAsync(["--sonar-uri", _server.Uri.ToString(), .. args, "-o", output.Pattern]);

    [Fact]
    public async Task Report_ShowsTheChartTheIssuesByFileAndTheRulesByLanguage()
    {
        using var output = new OutputFolder();

        // -p takes KEY=NAME pairs, where the key is the server project and the name goes into the
        // title and file name. -l selects the languages whose rules are listed. Page 0 holds the
        // chart figures and the issues by file, and page 1 holds the rule tables by language.
        Assert.Equal(0, await Run(output, "-p", "alpha=Alpha", "-p", "beta=Beta", "-l", "java", "-l", "js"));

        Assert.Equal(2, output.Files.Length);
        var pages = OutputFolder.Pages(Assert.Single(output.Files, f => f.EndsWith("ELTEFEN-SONAR-REVUE-ALPHA.pdf")));
        Assert.Contains("ANALYSE DU CODE", pages[0]);
        Assert.Contains("Application Alpha", pages[0]);
        Assert.Contains("ÉLÉVÉE 2 ÉLÉVÉE 1 MOYENNE 2", pages[0]);
        Assert.Contains("Fichier Règle Description", pages[0]);
        Assert.Contains("UploadController.java java:S2083 Change this code to not construct the path from user-controlled data.", pages[0]);
        Assert.Contains("java:S5145 Change this code to not log user-controlled data.", pages[0]);
        Assert.Contains("app.js javascript:S5332 Using http protocol is insecure.", pages[0]);
        // The file column shows the file name without its src/main path. Config.java, Db.java and
        // xstream must not appear on this page.
        Assert.Contains("pom.xml", pages[0]);
        Assert.DoesNotContain("src/main", pages[0]);
        Assert.DoesNotContain("Config.java", pages[0]);
        Assert.DoesNotContain("xstream", pages[0]);
        Assert.DoesNotContain("Db.java", pages[0]);
        // Each language table lists rule key, name and severity in that order. java:S4507 and any
        // Python table must be absent.
        Assert.Contains("Qualité du code Java Sévérité java:S2083 I/O paths should not be built from user data ÉLÉVÉE java:S5145 Logs should not hold user data MOYENNE", pages[1]);
        Assert.Contains("Qualité du code JavaScript Sévérité javascript:S5332 Clear-text protocols are security-sensitive ÉLÉVÉE", pages[1]);
        Assert.DoesNotContain("java:S4507", pages[1]);
        Assert.DoesNotContain("Python", pages[1]);
    }

    [Fact]
    public async Task Report_WithAPlainFileNameAsOutput_WritesInTheCurrentFolder()
    {
        using var output = new OutputFolder();

        Assert.Equal(0, await output.RunHere(() => new CommandApp<GenerateCommand>().RunAsync(["--sonar-uri", _server.Uri.ToString(), "-p", "alpha=Alpha", "-o", "{0}.pdf"])));

        Assert.EndsWith("ELTEFEN-SONAR-REVUE-ALPHA.pdf", Assert.Single(output.Files));
    }

    [Fact]
    public async Task Exclude_LeavesTheRuleAndItsIssuesOut()
    {
        using var output = new OutputFolder();

        // --exclude removes both the rule's issues and its rule row. Compared with the first test,
        // the last chart figure drops from 2 to 1.
        Assert.Equal(0, await Run(output, "-p", "alpha=Alpha", "-l", "java", "--exclude", "java:S5145"));

        var text = OutputFolder.Text(Assert.Single(output.Files));
        Assert.Contains("ÉLÉVÉE 2 ÉLÉVÉE 1 MOYENNE 1", text);
        Assert.Contains("java:S2083", text);
        Assert.DoesNotContain("java:S5145", text);
        Assert.DoesNotContain("log user-controlled data", text);
        Assert.DoesNotContain("Logs should not hold user data", text);
    }

    [Fact]
    public async Task ProjectWithoutOpenSecurityIssue_ShowsTheSuccessCard()
    {
        using var output = new OutputFolder();

        // gamma yields the success sentence instead of the issues table, and the rules page still
        // follows on page 1.
        Assert.Equal(0, await Run(output, "-p", "gamma=Gamma", "-l", "java"));

        var pages = OutputFolder.Pages(Assert.Single(output.Files));
        Assert.Contains("L'analyse n'a trouvé aucune vulnérabilité dans le code.", pages[0]);
        Assert.DoesNotContain("Fichier", pages[0]);
        Assert.Contains("Qualité du code Java", pages[1]);
    }

    [Fact]
    public async Task WithoutSonarUri_SaysSoAndWritesNothing()
    {
        using var output = new OutputFolder();

        // Starts the program through its assembly's Main, so the missing --sonar-uri check and its
        // console message are seen as a user sees them. The result is exit code 1, and no PDF is
        // written.
        var (code, text) = await ConsoleOutput.OfMain<GenerateCommand>("-p", "alpha=Alpha", "-l", "java", "-o", output.Pattern);

        Assert.Equal((1, "Sonar URI is missing"), (code, text));
        Assert.Empty(output.Files);
    }

    private static Impacts[] Impacts(params (SoftwareQuality Quality, Severity Severity)[] impacts)
        => [.. impacts.Select(i => new Impacts { SoftwareQuality = i.Quality, Severity = i.Severity })];

    /// <summary>
    /// With security impacts present, the highest of them wins, so MEDIUM beats the RELIABILITY
    /// BLOCKER. With none, the highest of all impacts wins, which is HIGH. With no impacts the
    /// result is null.
    /// </summary>
    public static TheoryData<Impacts[], Severity?> SeverityCases => new()
    {
        { Impacts((SoftwareQuality.RELIABILITY, Severity.BLOCKER), (SoftwareQuality.SECURITY, Severity.LOW), (SoftwareQuality.SECURITY, Severity.MEDIUM)), Severity.MEDIUM },
        { Impacts((SoftwareQuality.RELIABILITY, Severity.LOW), (SoftwareQuality.MAINTAINABILITY, Severity.HIGH)), Severity.HIGH },
        { Impacts(), null },
    };

    [Theory]
    [MemberData(nameof(SeverityCases))]
    public void GetSeverity_TakesTheHighestSecurityImpact_ElseTheHighestImpact(Impacts[] impacts, Severity? expected)
    {
        var issue = new Issue { Key = "k", Project = "p", Component = "p:F.java", Rule = "java:S1", Message = "m", Impacts = impacts };
        var rule = new Rule { Key = "java:S1", Name = "n", LangName = "Java", Impacts = impacts };

        // Issue and Rule must return the same severity for the same impacts.
        Assert.Equal((expected, expected), (issue.GetSeverity(), rule.GetSeverity()));
    }

    [Fact]
    public void SeverityGroups_CountTheRequestsIssuesBySeverity_MostSevereFirst()
    {
        Issue Issue(string project, string rule, Severity severity) => new()
        {
            Key = rule, Project = project, Component = "c", Rule = rule, Message = "m",
            Impacts = Impacts((SoftwareQuality.SECURITY, severity)),
        };
        // Exclude holds java:S9, so that rule's issue must drop out of the groups.
        var settings = new GenerateSettings { Projects = new Dictionary<string, string> { ["a"] = "A" }, Exclude = ["java:S9"] };

        // Traced: project b's issue is outside the requested project a, and java:S9 is excluded.
        // That leaves BLOCKER 1, MEDIUM 2 and LOW 1, most severe first, with no HIGH group.
        var request = new DocumentRequest(["a"], [], [
            Issue("a", "java:S1", Severity.MEDIUM), Issue("a", "java:S2", Severity.BLOCKER), Issue("a", "java:S3", Severity.MEDIUM),
            Issue("a", "java:S9", Severity.HIGH), Issue("b", "java:S4", Severity.HIGH), Issue("a", "java:S5", Severity.LOW),
        ], settings);

        Assert.Equal([new(Severity.BLOCKER, 1), new(Severity.MEDIUM, 2), new(Severity.LOW, 1)], request.SeverityGroups);
    }
}
