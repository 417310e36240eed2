/*
 * Adapters that put System.DirectoryServices entries behind IDirectoryEntry. Property access,
 * commit, cache refresh and disposal are forwarded straight to the wrapped entry. InnerObject
 * hands back that entry, so other adapters can unwrap it again. DirectoryEntries does the same for
 * an entry's children and unwraps the argument of Remove before forwarding it.
 */
using System.DirectoryServices;

namespace LightLDAP.ActiveDirectory
{
  /// <summary>
  /// Adapter that wraps a System.DirectoryServices entry behind IDirectoryEntry.
  /// </summary>
  public class DirectoryEntry : IDirectoryEntry
  {
    private readonly System.DirectoryServices.DirectoryEntry entry;

    public DirectoryEntry(System.DirectoryServices.DirectoryEntry entry)
    {
      this.entry = entry;
    }

    public DirectoryEntry(string path, string user, string password, AuthenticationTypes types)
      : this(new System.DirectoryServices.DirectoryEntry(path, user, password, types))
    {
    }

    public IDirectoryEntry Parent
    {
      // Each read builds a new wrapper around the parent, and a root entry with no parent gives
      // null.
      get { return entry.Parent == null ? null : new DirectoryEntry(entry.Parent); }
    }

    public DirectoryEntries Children
    {
      get { return new DirectoryEntries(entry.Children); }
    }

    public PropertyCollection Properties
    {
      get { return entry.Properties; }
    }

    public object InnerObject
    {
      get { return entry; }
    }

    public void CommitChanges()
    {
      entry.CommitChanges();
    }

    public void RefreshCache(string[] propertyNames)
    {
      entry.RefreshCache(propertyNames);
    }

    public void Dispose()
    {
      entry.Dispose();
    }
  }

  /// <summary>
  /// Adapter over the children of a System.DirectoryServices entry.
  /// </summary>
  public class DirectoryEntries
  {
    private readonly System.DirectoryServices.DirectoryEntries children;

    internal DirectoryEntries(System.DirectoryServices.DirectoryEntries children)
    {
      this.children = children;
    }

    public void Remove(IDirectoryEntry entry)
    {
      // The entry passed in must wrap a System.DirectoryServices entry, or the cast throws.
      children.Remove((System.DirectoryServices.DirectoryEntry)entry.InnerObject);
    }
  }
}
