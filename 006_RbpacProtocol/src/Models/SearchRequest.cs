/*
 * Holds search parameters. Take defaults to 0 here, whereas ISearchClient.SearchAsync defaults
 * take to 20, so set it explicitly.
 */
using System.Diagnostics.CodeAnalysis;
using Rbpac.Packaging;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class SearchRequest
{
    public string Query { get; set; } = string.Empty;
    public int Skip { get; set; }
    public int Take { get; set; }
    public bool IncludePrerelease { get; set; }
    public Architecture? Architecture { get; set; }
}
