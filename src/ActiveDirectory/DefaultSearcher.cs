/*
 * Implements IDirectorySearcher over a single System.DirectoryServices DirectorySearcher. Settable
 * properties pass straight through to that searcher, and FindOne and FindAll run it with the
 * Filter property. The overloads that take a root bypass it and call DirectoryUtil with the
 * unwrapped root entry. Search filters go through ApplyFilter first, so a FilterProvider, when
 * set, shapes both paths alike. Results are wrapped in the ISearchResult adapters, and a null
 * result stays null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;
using LightLDAP.Utility;

namespace LightLDAP.ActiveDirectory
{
  /// <summary>
  /// Searcher over System.DirectoryServices; the calls that take a root go through DirectoryUtil, and the
  /// filter provider, when set, is applied to every filter sent.
  /// </summary>
  public class DefaultSearcher : IDirectorySearcher
  {
    private readonly DirectorySearcher searcher = new DirectorySearcher();

    /// <summary>
    /// Keeps the wrapper that was set, so the getter returns that same object while the inner
    /// searcher holds the unwrapped entry.
    /// </summary>
    private IDirectoryEntry searchRoot;

    public IFilterProvider FilterProvider { get; set; }

    public string Filter { get; set; }

    public IDirectoryEntry SearchRoot
    {
      get
      {
        return searchRoot;
      }

      set
      {
        searchRoot = value;
        searcher.SearchRoot = Inner(value);
      }
    }

    public StringCollection PropertiesToLoad
    {
      get { return searcher.PropertiesToLoad; }
    }

    public SortOption Sort
    {
      get { return searcher.Sort; }
      set { searcher.Sort = value; }
    }

    public int PageSize
    {
      get { return searcher.PageSize; }
      set { searcher.PageSize = value; }
    }

    public TimeSpan ClientTimeout
    {
      get { return searcher.ClientTimeout; }
      set { searcher.ClientTimeout = value; }
    }

    public TimeSpan ServerTimeLimit
    {
      get { return searcher.ServerTimeLimit; }
      set { searcher.ServerTimeLimit = value; }
    }

    public TimeSpan ServerPageTimeLimit
    {
      get { return searcher.ServerPageTimeLimit; }
      set { searcher.ServerPageTimeLimit = value; }
    }

    public ISearchResult FindOne()
    {
      // The filter is rebuilt on every call, so changes to Filter or FilterProvider between calls
      // take effect on the next search.
      searcher.Filter = ApplyFilter(Filter);
      return Wrap(searcher.FindOne());
    }

    public ISearchResultCollection FindAll()
    {
      searcher.Filter = ApplyFilter(Filter);
      return new AdSearchResultCollection(searcher.FindAll());
    }

    public ISearchResult FindOne(IDirectoryEntry root, string filter, params string[] attributes)
    {
      return Wrap(DirectoryUtil.FindOne(Inner(root), ApplyFilter(filter), attributes));
    }

    public IDirectoryEntry FindOneEntry(IDirectoryEntry root, string filter)
    {
      // Searches the whole subtree below the root.
      return FindOneEntry(root, filter, SearchScope.Subtree);
    }

    public IDirectoryEntry FindOneEntry(IDirectoryEntry root, string filter, SearchScope scope)
    {
      var entry = DirectoryUtil.FindOneEntry(Inner(root), ApplyFilter(filter), scope);
      // A found entry comes back in a new DirectoryEntry adapter.
      return entry == null ? null : new DirectoryEntry(entry);
    }

    public ISearchResultCollection SafeFindAll(IDirectoryEntry root, string filter, params string[] attributes)
    {
      var results = DirectoryUtil.SafeFindAll(Inner(root), ApplyFilter(filter), attributes);
      return results == null ? null : new AdSearchResultCollection(results);
    }

    public IEnumerable<object> FindLargeAttributeRange(IDirectoryEntry root, string filter, string attribute)
    {
      return DirectoryUtil.FindLargeAttributeRange(Inner(root), ApplyFilter(filter), attribute);
    }

    public string GetSAMAccountNameByDN(IDirectoryEntry root, string dn)
    {
      // Unlike the other lookups, the DN lookup does not pass through ApplyFilter.
      return DirectoryUtil.GetsGroupsAMAccountNameByDN(Inner(root), dn);
    }

    public void Dispose()
    {
      // Disposes only the inner searcher; the entry set as SearchRoot is left to whoever created
      // it.
      searcher.Dispose();
    }

    private static System.DirectoryServices.DirectoryEntry Inner(IDirectoryEntry entry)
    {
      // Requires the entry's InnerObject to be a System.DirectoryServices entry; any other object
      // makes this cast throw InvalidCastException.
      return (System.DirectoryServices.DirectoryEntry)entry.InnerObject;
    }

    private static ISearchResult Wrap(System.DirectoryServices.SearchResult result)
    {
      return result == null ? null : new SearchResult(result);
    }

    private string ApplyFilter(string filter)
    {
      return FilterProvider == null ? filter : FilterProvider.ApplyTo(filter);
    }
  }
}
