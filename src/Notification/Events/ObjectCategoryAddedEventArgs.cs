/*
 * Event arguments for a newly added AD object, built from a user name and either an OU entry path
 * or a result entry.
 */
namespace LightLDAP.Notification.Events
{
  using System;
  using LightLDAP.Data;

  public class ObjectCategoryAddedEventArgs : ADObjectEventArgs
  {
    [Obsolete]
    public ObjectCategoryAddedEventArgs(string userName, string fullOUEntryPath)
      : base(userName, fullOUEntryPath)
    {
    }

    public ObjectCategoryAddedEventArgs(string userName, ADResultEntry entry)
      : base(userName, entry)
    {
    }
  }
}
