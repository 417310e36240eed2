/*
 * Adapts a System.DirectoryServices search result collection to ISearchResultCollection,
 * forwarding count, copying, synchronization and disposal to the wrapped collection. Enumeration
 * hands the native enumerator to ResultsEnumerator, so callers get ISearchResult objects; the
 * wrapped collection is released through Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;

namespace LightLDAP.ActiveDirectory
{
  public class AdSearchResultCollection : ISearchResultCollection
  {
    private readonly System.DirectoryServices.SearchResultCollection collection;

    internal AdSearchResultCollection(System.DirectoryServices.SearchResultCollection collection)
    {
      this.collection = collection;
    }

    public void Dispose()
    {
      collection.Dispose();
    }

    /// <summary>
    /// CopyTo passes the raw native results through, not ISearchResult wrappers.
    /// </summary>
    public void CopyTo(Array array, int index)
    {
      ((ICollection)collection).CopyTo(array, index);
    }

    public IEnumerator<ISearchResult> GetEnumerator()
    {
      return new ResultsEnumerator(collection.GetEnumerator());
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    public int Count
    {
      get { return collection.Count; }
    }

    public object SyncRoot
    {
      get { return ((ICollection)collection).SyncRoot; }
    }

    public bool IsSynchronized
    {
      get { return ((ICollection)collection).IsSynchronized; }
    }
  }
}
