/*
 * Holds one page of issue search results with its paging data, visible only inside this assembly.
 */
namespace ELTEFEN.Shared.Models;

internal class IssuesSearchResponse
{
    public required ResponsePaging Paging { get; set; }
    public required Issue[] Issues { get; set; }
}
