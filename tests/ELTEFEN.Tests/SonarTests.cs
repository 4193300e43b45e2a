using System.Net;
using System.Text.Json.Nodes;
using ELTEFEN.SbomReport;
using ELTEFEN.SbomReport.Models;
using ELTEFEN.Shared.Models;
using ELTEFEN.Shared.Services;
using Spectre.Console.Cli;

namespace ELTEFEN.Tests;

/// <summary>Jobs 7 and 8, the server client, and the parsing of the server's dependency-check findings.</summary>
public class SonarTests
{
    [Fact]
    public async Task FromSonar_ListsThatProjectsDependencyFindings()
    {
        await using var server = await SonarStandIn.StartAsync(OutputFolder.Data("sonar-data.json"), token: "s3cret");
        using var output = new OutputFolder();

        Assert.Equal(0, await new CommandApp<GenerateCommand>().RunAsync(
            ["--sonar-uri", server.Uri.ToString(), "--sonar-token", "s3cret", "--from-sonar", "alpha=Alpha", "-o", output.Pattern]));

        // Only project alpha's dependency findings become rows, and the UploadController code
        // issue, xstream and struts2 must be absent. Text parts of a comment are joined by "|".
        var text = OutputFolder.Text(Assert.Single(output.Files, f => f.EndsWith("ELTEFEN-SBOM-REVUE-ALPHA.pdf")));
        Assert.Contains("netty-codec-4.1.42.jar ÉLÉVÉE 1", text);
        Assert.Contains("snakeyaml-1.26.jar MOYENNE 1", text);
        Assert.Contains("CVE-2019-20444 ÉLÉVÉE Header parsing|allows request smuggling.", text);
        Assert.Contains("CVE-2022-25857 MOYENNE Nested collections exhaust the memory.", text);
        Assert.DoesNotContain("xstream", text);
        Assert.DoesNotContain("struts2", text);
        Assert.DoesNotContain("UploadController", text);
    }

    [Fact]
    public async Task FromSonar_WithoutUri_SaysSoAndWritesNothing()
    {
        using var output = new OutputFolder();

        var (code, text) = await ConsoleOutput.OfMain<GenerateCommand>("--from-sonar", "alpha=Alpha", "-o", output.Pattern);

        Assert.Equal((1, "Sonar URI is missing"), (code, text));
        Assert.Empty(output.Files);
    }

    /// <summary>
    /// Generates issues I1…In on project p and rules java:S1…Sn, each with one SECURITY/HIGH impact
    /// and OPEN status. The temporary file can be deleted right after start because
    /// SonarStub.Create reads it in full before it returns.
    /// </summary>
    private static async Task<SonarStandIn> StartWith(int issues, int rules, string? token = null)
    {
        JsonArray Impacts() => [new JsonObject { ["softwareQuality"] = "SECURITY", ["severity"] = "HIGH" }];
        var data = new JsonObject
        {
            ["issues"] = new JsonArray(Enumerable.Range(1, issues).Select(i => (JsonNode)new JsonObject
            {
                ["key"] = $"I{i}", ["project"] = "p", ["component"] = "p:F.java", ["rule"] = "java:S1",
                ["message"] = "m", ["status"] = "OPEN", ["impacts"] = Impacts(),
            }).ToArray()),
            ["rules"] = new JsonArray(Enumerable.Range(1, rules).Select(i => (JsonNode)new JsonObject
            {
                ["key"] = $"java:S{i}", ["name"] = "n", ["lang"] = "java", ["langName"] = "Java", ["impacts"] = Impacts(),
            }).ToArray()),
        };
        var file = Path.GetTempFileName();
        await File.WriteAllTextAsync(file, data.ToJsonString());
        var server = await SonarStandIn.StartAsync(file, token);
        File.Delete(file);
        return server;
    }

    [Fact]
    public async Task SonarClient_ReadsEveryPage()
    {
        // Counting distinct keys catches a page that was skipped or read twice across the page
        // boundaries.
        await using var server = await StartWith(issues: 250, rules: 101);
        using var client = new SonarClient(server.Uri, null);

        var issues = await client.FetchSecurityIssues(["p"]);
        var rules = await client.FetchLanguagesRules(["java"]);

        Assert.Equal(250, issues.Select(i => i.Key).Distinct().Count());
        Assert.Equal(101, rules.Select(r => r.Key).Distinct().Count());
    }

    [Fact]
    public async Task SonarClient_StopsAfterNinePages()
    {
        // Both results stop at 900 of the 1000 items, nine pages of 100, so the client reads no
        // further.
        await using var server = await StartWith(issues: 1000, rules: 1000);
        using var client = new SonarClient(server.Uri, null);

        Assert.Equal(900, (await client.FetchSecurityIssues(["p"])).Length);
        Assert.Equal(900, (await client.FetchLanguagesRules(["java"])).Length);
    }

    [Fact]
    public async Task SonarClient_SendsTheToken()
    {
        // The server holds one issue. The client with the token gets it back, and the one without
        // it gets an HttpRequestException carrying 401.
        await using var server = await StartWith(issues: 1, rules: 0, token: "s3cret");
        using var withToken = new SonarClient(server.Uri, "s3cret");
        using var withoutToken = new SonarClient(server.Uri, null);

        Assert.Single(await withToken.FetchSecurityIssues(["p"]));
        var refused = await Assert.ThrowsAsync<HttpRequestException>(() => withoutToken.FetchSecurityIssues(["p"]));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }

    /// <summary>
    /// Builds a Sonar issue whose rule defaults to the dependency-check one, so the TryParse tests
    /// vary only the message and, when needed, the rule.
    /// </summary>
    private static Issue Finding(string message, string rule = "owasp:UsingComponentWithHighSeverityVulnerability") => new()
    {
        Key = "K1", Project = "alpha", Component = "alpha:pom.xml", Rule = rule, Message = message,
        Impacts = [new() { SoftwareQuality = SoftwareQuality.SECURITY, Severity = Severity.HIGH }],
    };

    [Fact]
    public void TryParse_ReadsFileReferenceAndTheTextAfterTheHeaders()
    {
        // Header names match without regard to case. After Filename and Reference, the CVSS Score
        // and Category parts are skipped. The remaining parts are trimmed, blank ones are dropped,
        // and the rest are joined by "|".
        var issue = Finding("FILENAME: a.jar | Reference: CVE-1 | CVSS Score: 5.0 | Category: CWE-1 | first | | second ");

        Assert.True(DependencyCheckIssue.TryParse(issue, out var parsed, null));

        Assert.Equal(("a.jar", "CVE-1", "first|second"), (parsed.FileName, parsed.Reference, parsed.ReferenceComment));
        Assert.Equal(("K1", "alpha", "alpha:pom.xml"), (parsed.Key, parsed.Project, parsed.Component));
        // Key, project, component and the very same impacts array carry over from the Sonar issue.
        Assert.Same(issue.Impacts, parsed.Impacts);
    }

    [Fact]
    public void TryParse_KeepsTheLastHeader_WhenNoTextFollows()
    {
        // With no text after the headers, the last header itself becomes the comment.
        Assert.True(DependencyCheckIssue.TryParse(Finding("Filename: a.jar | Reference: CVE-1 | CVSS Score: 5.0"), out var parsed, null));

        Assert.Equal("CVSS Score: 5.0", parsed.ReferenceComment);
    }

    [Fact]
    public void TryParse_CutsTheCommentAtTheMaximumDescriptionLength()
    {
        // An 11-character cap keeps exactly "Remote code", with no ellipsis.
        Assert.True(DependencyCheckIssue.TryParse(Finding("Filename: a.jar | Reference: CVE-1 | Remote code execution"), out var parsed, 11));

        Assert.Equal("Remote code", parsed.ReferenceComment);
    }

    /// <summary>
    /// Refused cases: a different rule, Reference placed before Filename, a second part other than
    /// Reference, and only blank text after the two headers. Each returns false and a null result.
    /// </summary>
    [Theory]
    [InlineData("java:S2077", "Filename: a.jar | Reference: CVE-1 | text")]
    [InlineData(null, "Reference: CVE-1 | Filename: a.jar | text")]
    [InlineData(null, "Filename: a.jar | CVSS Score: 5.0 | text")]
    [InlineData(null, "Filename: a.jar | Reference: CVE-1 |  ")]
    public void TryParse_RefusesOtherIssues(string? rule, string message)
    {
        var issue = rule is null ? Finding(message) : Finding(message, rule);

        Assert.False(DependencyCheckIssue.TryParse(issue, out var parsed, null));
        Assert.Null(parsed);
    }
}
