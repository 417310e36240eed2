/*
 * Read-only views of directory search results: a result exposes its path, its named multi-valued
 * properties and its entry, and a result collection is enumerable and disposable.
 */
namespace LightLDAP.ActiveDirectory
{
  public interface ISearchResult
  {
    string Path { get; }

    IResultPropertyCollection Properties { get; }

    IDirectoryEntry GetDirectoryEntry();
  }

  public interface IResultPropertyCollection
  {
    IResultPropertyValueCollection this[string name] { get; }

    bool Contains(string propertyName);
  }

  public interface IResultPropertyValueCollection
  {
    int Count { get; }

    object this[int index] { get; }

    void CopyTo(System.Array array, int index);
  }

  public interface ISearchResultCollection : System.Collections.Generic.IEnumerable<ISearchResult>, System.Collections.ICollection, System.IDisposable
  {
  }
}
