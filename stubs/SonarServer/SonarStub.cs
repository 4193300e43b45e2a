// Stand-in for a SonarQube server: not part of the product. It answers the two searches that
// ELTEFEN.Shared.Services.SonarClient makes, from a JSON data file
// ({ "issues": [...], "rules": [...] }, each issue with its "status", each rule with its "lang").
using System.Text.Json.Nodes;

namespace SonarServer;

public static class SonarStub
{
    /// <summary>Builds the server from its arguments: --data FILE, optional --token TOKEN, --urls.</summary>
    public static WebApplication Create(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var data = JsonNode.Parse(File.ReadAllText(app.Configuration["data"]
            ?? throw new ArgumentException("--data FILE is missing")))!;
        var token = app.Configuration["token"];

        if (token is not null)
        {
            app.Use(async (context, next) =>
            {
                if (context.Request.Headers.Authorization != $"Bearer {token}")
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                else
                    await next();
            });
        }

        app.MapGet("/api/issues/search", (HttpRequest request) => Page(request, "issues", data["issues"]!.AsArray()
            .Where(issue => In(request, "components", issue!["project"]) && In(request, "issueStatuses", issue["status"])
                            && HasImpact(request, issue))));

        app.MapGet("/api/rules/search", (HttpRequest request) => Page(request, "rules", data["rules"]!.AsArray()
            .Where(rule => In(request, "languages", rule!["lang"]) && HasImpact(request, rule))));

        return app;
    }

    /// <summary>True when the parameter is absent, or when its comma-separated list holds the value.</summary>
    private static bool In(HttpRequest request, string parameter, JsonNode? value)
        => !request.Query.TryGetValue(parameter, out var list)
           || list.ToString().Split(',').Contains(value?.GetValue<string>());

    private static bool HasImpact(HttpRequest request, JsonNode item)
        => item["impacts"]!.AsArray().Any(impact => In(request, "impactSoftwareQualities", impact!["softwareQuality"])
                                                     && In(request, "impactSeverities", impact["severity"]));

    /// <summary>Page p (from 1) of size ps of the kept items, with the paging of the search.</summary>
    private static IResult Page(HttpRequest request, string name, IEnumerable<JsonNode?> items)
    {
        var kept = items.ToArray();
        var pageIndex = int.TryParse(request.Query["p"], out var p) ? p : 1;
        var pageSize = int.TryParse(request.Query["ps"], out var ps) ? ps : 100;

        return Results.Json(new JsonObject
        {
            ["paging"] = new JsonObject { ["pageIndex"] = pageIndex, ["pageSize"] = pageSize, ["total"] = kept.Length },
            [name] = new JsonArray(kept.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(i => i!.DeepClone()).ToArray()),
        });
    }
}
