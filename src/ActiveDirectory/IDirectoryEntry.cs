using System;
using System.DirectoryServices;

namespace LightLDAP.ActiveDirectory
{
  /// <summary>
  /// A directory object whose properties can be read, changed and committed.
  /// </summary>
  public interface IDirectoryEntry : IDisposable
  {
    IDirectoryEntry Parent { get; }

    DirectoryEntries Children { get; }

    PropertyCollection Properties { get; }

    object InnerObject { get; }

    void CommitChanges();

    void RefreshCache(string[] propertyNames);
  }
}
