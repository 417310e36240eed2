/*
 * Adapts an untyped enumerator of System.DirectoryServices search results to
 * IEnumerator<ISearchResult>, moving and resetting through it directly.
 */
using System.Collections;
using System.Collections.Generic;

namespace LightLDAP.ActiveDirectory
{
  /// <summary>
  /// Enumerates System.DirectoryServices results as ISearchResult items.
  /// </summary>
  public class ResultsEnumerator : IEnumerator<ISearchResult>
  {
    private readonly IEnumerator enumerator;

    internal ResultsEnumerator(IEnumerator enumerator)
    {
      this.enumerator = enumerator;
    }

    public ISearchResult Current
    {
      // Each read builds a new SearchResult wrapper, so two reads of Current give different
      // objects over the same result.
      get { return new SearchResult((System.DirectoryServices.SearchResult)enumerator.Current); }
    }

    object IEnumerator.Current
    {
      get { return Current; }
    }

    public bool MoveNext()
    {
      return enumerator.MoveNext();
    }

    public void Reset()
    {
      enumerator.Reset();
    }

    /// <summary>
    /// Does nothing; the wrapped enumerator is not disposed here.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
