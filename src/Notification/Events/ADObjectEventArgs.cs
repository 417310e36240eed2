/*
 * Base data for directory change events: the changed object's user name and full OU path, plus its
 * group type and SID when built from an ADResultEntry.
 */
namespace LightLDAP.Notification.Events
{
  using System;

  using LightLDAP.Configurations;
  using LightLDAP.Data;

  using Sitecore.Diagnostics;

  public abstract class ADObjectEventArgs : EventArgs
  {
    [Obsolete]
    protected ADObjectEventArgs(string userName, string fullOUEntryPath)
    {
      // Both values must be non-empty; the entry-based constructor runs this check first through
      // its chained call.
      Assert.ArgumentNotNullOrEmpty(userName, "userName");
      Assert.ArgumentNotNullOrEmpty(fullOUEntryPath, "fullOUEntryPath");
      UserName = userName;
      FullOUEntryPath = fullOUEntryPath;
    }

    /// <summary>
    /// Инициализация экземпляра класса <see cref="ADObjectEventArgs"/>.
    /// </summary>
    /// <param name="userName">Имя пользователя</param>
    /// <param name="entry">Данные пользователя</param>
    protected ADObjectEventArgs(string userName, ADResultEntry entry)
      : this(userName, entry.FullOUPath)
    {
      Assert.ArgumentNotNull(entry, "entry");
      GroupType = entry[ObjectAttribute.GroupType];
      // The first value of the objectsid attribute, requested as a byte array.
      ObjectSID = entry.Attributes[ObjectAttribute.ObjectSID].GetValues(typeof(byte[]))[0];
    }

    public string UserName { get; private set; }

    /// <summary>
    /// Unlike the other properties, this one can be set after construction.
    /// </summary>
    public string FullOUEntryPath { get; set; }

    public string GroupType { get; private set; }

    public object ObjectSID { get; private set; }
  }

}
