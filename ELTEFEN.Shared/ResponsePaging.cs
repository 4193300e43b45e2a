/// <summary>
/// Paging block of a search response. A fetch loop stops once Total is at most the page number
/// times the page size.
/// </summary>
internal class ResponsePaging
{
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int Total { get; set; }
}
