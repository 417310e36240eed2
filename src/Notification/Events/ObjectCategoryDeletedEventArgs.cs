/*
 * Event arguments for a deleted AD object. They also carry the entry's last known parent, which
 * the constructor requires to be non-empty.
 */
namespace LightLDAP.Notification.Events
{
  using LightLDAP.Data;
  using Sitecore.Diagnostics;

  public class ObjectCategoryDeletedEventArgs : ADObjectEventArgs
  {
    public ObjectCategoryDeletedEventArgs(string name, ADResultEntry entry)
      : base(name, entry)
    {
      Assert.IsNotNullOrEmpty(entry.LastKnowParent, "lastKnownParent");
      this.LastKnownParent = entry.LastKnowParent;
    }

    public string LastKnownParent { get; private set; }
  }
}
