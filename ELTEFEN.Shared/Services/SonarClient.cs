using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ELTEFEN.Shared.Models;
using Microsoft.AspNetCore.WebUtilities;

namespace ELTEFEN.Shared.Services;

public class SonarClient : HttpClient
{
    private readonly JsonSerializerOptions _jsonOptions;

    public SonarClient(Uri uri, string? authToken)
    {
        BaseAddress = uri;

        if (authToken != null)
            DefaultRequestHeaders.Authorization = new("Bearer", authToken);

        _jsonOptions = new(JsonSerializerOptions.Web);
        _jsonOptions.Converters.Add(new JsonStringEnumConverter());
    }

    /// <summary>
    ///     Récupère les problèmes de sécurité pour les projets spécifiés.
    /// </summary>
    /// <param name="projects">
    ///     Liste des projets à récupérer. Ne pas mettre la branche comme suffixe.
    /// </param>
    /// <param name="cancellationToken">
    ///     Un jeton d'annulation pour annuler l'opération si nécessaire.
    /// </param>
    public async Task<Issue[]> FetchSecurityIssues(
        IEnumerable<string> projects,
        CancellationToken cancellationToken = default)
    {
        var issues = new List<Issue>();
        var page = 1;
        var pageSize = 100;

        while (page < 10)
        {
            var response = await this.GetFromJsonAsync<IssuesSearchResponse>(
                QueryHelpers.AddQueryString("/api/issues/search", new Dictionary<string, string>()
                {
                    ["components"] = string.Join(',', projects),
                    ["impactSoftwareQualities"] = "SECURITY",
                    ["impactSeverities"] = "BLOCKER,HIGH,MEDIUM",
                    ["issueStatuses"] = "OPEN",
                    ["ps"] = pageSize.ToString(),
                    ["p"] = page.ToString(),
                }), _jsonOptions, cancellationToken);

            if (response != null)
                issues.AddRange(response.Issues);

            if (response == null || response.Paging.Total <= page * pageSize)
                break;
            page++;
        }

        return issues.ToArray();
    }
    
    /// <summary>
    ///     Récupère les règles de sécurité pour les langages spécifiés.
    /// </summary>
    /// <param name="languages">
    ///     Liste des langages dont les règles sont à récupérer.
    /// </param>
    /// <param name="cancellationToken">
    ///     Un jeton d'annulation pour annuler l'opération si nécessaire.
    /// </param>
    public async Task<Rule[]> FetchLanguagesRules(
        IEnumerable<string> languages,
        CancellationToken cancellationToken = default)
    {
        var rules = new List<Rule>();
        var page = 1;
        var pageSize = 100;

        while (page < 10)
        {
            var response = await this.GetFromJsonAsync<RulesSearchResponse>(
                QueryHelpers.AddQueryString("/api/rules/search", new Dictionary<string, string>()
                {
                    ["languages"] = string.Join(',', languages),
                    ["impactSoftwareQualities"] = "SECURITY",
                    ["impactSeverities"] = "BLOCKER,HIGH,MEDIUM",
                    ["ps"] = pageSize.ToString(),
                    ["p"] = page.ToString(),
                }), _jsonOptions, cancellationToken);
            
            if (response != null)
                rules.AddRange(response.Rules);
            
            if (response == null || response.Paging.Total <= page * pageSize)
                break;
            page++;
        }

        return rules.ToArray();
    }

    private class IssuesSearchResponse
    {
        public required ResponsePaging Paging { get; set; }
        public required Issue[] Issues { get; set; }
    }
    
    private class RulesSearchResponse
    {
        public required ResponsePaging Paging { get; set; }
        public required Rule[] Rules { get; set; }
    }
}
