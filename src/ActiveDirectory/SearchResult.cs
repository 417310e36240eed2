/*
 * Wraps a native directory search result behind ISearchResult, exposing its path and wrapping its
 * entry and properties in this library's adapters.
 */
using System.DirectoryServices;

namespace LightLDAP.ActiveDirectory
{
  public class SearchResult : ISearchResult
  {
    private readonly System.DirectoryServices.SearchResult result;

    internal SearchResult(System.DirectoryServices.SearchResult result)
    {
      this.result = result;
    }

    public IDirectoryEntry GetDirectoryEntry()
    {
      return new DirectoryEntry(result.GetDirectoryEntry());
    }

    public string Path
    {
      get { return result.Path; }
    }

    public IResultPropertyCollection Properties
    {
      // Each read builds a new wrapper; nothing is cached here.
      get { return new ResultPropertyCollection(result.Properties); }
    }
  }
}
