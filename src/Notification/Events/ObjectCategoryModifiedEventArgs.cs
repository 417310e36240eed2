/*
 * Event arguments for a modified AD object. They reuse the added-event data and also expose the
 * result entry itself.
 */
namespace LightLDAP.Notification.Events
{
  using LightLDAP.Data;
  using Sitecore.Diagnostics;

  public class ObjectCategoryModifiedEventArgs : ObjectCategoryAddedEventArgs
  {
    public ObjectCategoryModifiedEventArgs(string name, ADResultEntry entry)
      : base(name, entry)
    {
      Assert.ArgumentNotNull(entry, "entry");
      this.Entry = entry;
    }

    public ADResultEntry Entry { get; private set; }
  }
}
