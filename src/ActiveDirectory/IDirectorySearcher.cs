/*
 * Contract for a directory searcher. Its settable members shape the search that the parameterless
 * FindOne and FindAll run. The overloads taking a root and a filter each run a separate search per
 * call. FilterProvider is read-only here, so code holding only the interface can read it but
 * cannot replace it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace LightLDAP.ActiveDirectory
{
  public interface IDirectorySearcher : IDisposable
  {
    string Filter { get; set; }

    IDirectoryEntry SearchRoot { get; set; }

    StringCollection PropertiesToLoad { get; }

    SortOption Sort { get; set; }

    int PageSize { get; set; }

    TimeSpan ClientTimeout { get; set; }

    TimeSpan ServerTimeLimit { get; set; }

    TimeSpan ServerPageTimeLimit { get; set; }

    IFilterProvider FilterProvider { get; }

    ISearchResult FindOne();

    ISearchResultCollection FindAll();

    ISearchResult FindOne(IDirectoryEntry root, string filter, params string[] attributes);

    IDirectoryEntry FindOneEntry(IDirectoryEntry root, string filter);

    IDirectoryEntry FindOneEntry(IDirectoryEntry root, string filter, SearchScope scope);

    ISearchResultCollection SafeFindAll(IDirectoryEntry root, string filter, params string[] attributes);

    IEnumerable<object> FindLargeAttributeRange(IDirectoryEntry root, string filter, string attribute);

    string GetSAMAccountNameByDN(IDirectoryEntry root, string dn);
  }
}
