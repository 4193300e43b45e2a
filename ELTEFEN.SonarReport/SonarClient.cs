/*
 * HTTP client for the code-quality server's search API. It pages through open, severe security
 * issues for a set of projects and security rules for a set of languages. Both searches send the
 * same impact filters and stop on the same paging rule. The raw responses are read into private
 * wrapper types and only the item arrays are returned.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using ELTEFEN.SonarReport.Models;
using Microsoft.AspNetCore.WebUtilities;

namespace ELTEFEN.SonarReport;

public class SonarClient : HttpClient
{
    private readonly JsonSerializerOptions _jsonOptions;

    public SonarClient(Uri uri, string? authToken)
    {
        BaseAddress = uri;
        // With no token, requests are sent without an Authorization header.
        if (authToken is not null) DefaultRequestHeaders.Authorization = new("Bearer", authToken);

        // The Web defaults give camelCase, case-insensitive property matching, and the converter
        // reads enum values written as names.
        _jsonOptions = new(JsonSerializerOptions.Web);
        _jsonOptions.Converters.Add(new JsonStringEnumConverter());
    }

    public async Task<Issue[]> FetchSecurityIssues(IEnumerable<string> projects, CancellationToken cancellationToken = default)
    {
        List<Issue> issues = [];
        int page = 1;

        const int pageSize = 100;

        // Caps the loop at pages 1 to 9, so no more than 900 issues are collected however large
        // Total is.
        while (page < 10)
        {
            // GetFromJsonAsync throws on a non-success status code, so an HTTP error ends the
            // whole run rather than returning a partial list.
            var response = await this.GetFromJsonAsync<IssuesSearchResponse>(QueryHelpers.AddQueryString("/api/issues/search", new Dictionary<string, string>
            {
                { "components", string.Join(',', projects) },
                { "impactSoftwareQualities", "SECURITY" },
                { "impactSeverities", "BLOCKER,HIGH,MEDIUM" },
                { "issueStatuses", "OPEN" },
                { "ps", pageSize.ToString() },
                { "p", page.ToString() }
            }), _jsonOptions, cancellationToken);

            if (response is not null)
                issues.AddRange(response.Issues);

            // Stops once the pages fetched so far cover Total. For example, with Total 250 and 100
            // per page: page 1 covers 100 and page 2 covers 200, so both continue, and page 3
            // covers 300 and stops.
            if (response is null || response.Paging.Total <= page * pageSize)
                break;

            page++;
        }

        return issues.ToArray();
    }

    public async Task<Rule[]> FetchLanguagesRules(IEnumerable<string> languages, CancellationToken cancellationToken = default)
    {
        List<Rule> rules = [];
        int page = 1;

        const int pageSize = 100;

        // Follows the same 9-page cap and stopping rule as the issue search.
        while (page < 10)
        {
            var response = await this.GetFromJsonAsync<RulesSearchResponse>(QueryHelpers.AddQueryString("/api/rules/search", new Dictionary<string, string>
            {
                { "languages", string.Join(',', languages) },
                { "impactSoftwareQualities", "SECURITY" },
                { "impactSeverities", "BLOCKER,HIGH,MEDIUM" },
                { "ps", pageSize.ToString() },
                { "p", page.ToString() }
            }), _jsonOptions, cancellationToken);

            if (response is not null)
                rules.AddRange(response.Rules);

            if (response is null || response.Paging.Total <= page * pageSize)
                break;

            page++;
        }

        return rules.ToArray();
    }

    /// <summary>
    /// Because the members are required, deserialization fails if the server omits paging or items.
    /// </summary>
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

    private class ResponsePaging
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int Total { get; set; }
    }
}
