/*
 * Watches the domain for changes. Bind opens the connection and starts one asynchronous subtree
 * search with the notification and show-deleted controls. As the directory reports changes,
 * batches of partial results reach Notify. Notify sorts each entry into deleted, added or modified
 * and raises the matching event, skipping entries with no value for the mapped name attribute.
 * Dispose aborts the request that Bind started, then disposes the connection.
 */
namespace LightLDAP.Notification
{
  using System;
  using System.DirectoryServices.Protocols;

  using LightLDAP.Configurations;
  using LightLDAP.Data;
  using LightLDAP.Notification.Events;

  using Sitecore.Diagnostics;

  /// <summary>
  /// Keeps a change-notification search open on the domain and raises an event for each added, modified
  /// or deleted object that has the user name attribute.
  /// </summary>
  public class DirectoryNotificationProvider : IDisposable
  {
    private readonly LdapConnection connection;

    private readonly string dc;

    /// <summary>
    /// Names both an attribute requested by the search and the key read from each changed entry as
    /// its name.
    /// </summary>
    private readonly string attributeMapName;

    /// <summary>
    /// Holds the pending search so Dispose can abort it.
    /// </summary>
    private IAsyncResult request;

    public DirectoryNotificationProvider(LdapConnection connection, string dc, string attributeMapName)
    {
      this.connection = connection;
      this.dc = dc;
      this.attributeMapName = attributeMapName;
    }

    public event EventHandler<ObjectCategoryAddedEventArgs> ObjectCategoryAdded;

    public event EventHandler<ObjectCategoryDeletedEventArgs> ObjectCategoryDeleted;

    public event EventHandler<ObjectCategoryModifiedEventArgs> ObjectCategoryModified;

    /// <summary>
    /// Binds and registers the notification search; deleted objects are shown so deletions are reported.
    /// </summary>
    public void Bind()
    {
      this.connection.Bind();
      var search = new SearchRequest(this.dc, "(objectClass=*)", SearchScope.Subtree, this.attributeMapName, ObjectAttribute.ObjectSID, ObjectAttribute.GroupType, ObjectAttribute.IsDeleted, ObjectAttribute.LastKnowParent, ObjectAttribute.USNChanged, ObjectAttribute.USNCreated);
      search.Controls.Add(new DirectoryNotificationControl());
      search.Controls.Add(new ShowDeletedControl());
      // TimeSpan.MaxValue keeps the search open with no time limit, and this processing mode calls
      // Notify each time a batch of partial results arrives.
      this.request = this.connection.BeginSendRequest(search, TimeSpan.MaxValue, PartialResultProcessing.ReturnPartialResultsAndNotifyCallback, this.Notify, null);
    }

    public void Dispose()
    {
      this.connection.Abort(this.request);
      this.connection.Dispose();
    }

    private void Notify(IAsyncResult result)
    {
      // Handles the partial results gathered for this request since the last retrieval.
      foreach (SearchResultEntry item in this.connection.GetPartialResults(result))
      {
        var entry = new ADResultEntry(item);
        var name = entry[this.attributeMapName];
        // Each entry is handled in its own try, so a failing event handler is logged with the
        // entry's distinguished name and the rest of the batch still runs.
        try
        {
          if (string.IsNullOrEmpty(name))
          {
            continue;
          }

          // A change's usnChanged equals its usnCreated only for the change that created the object.
          if (entry.IsDeleted)
          {
            Raise(this.ObjectCategoryDeleted, new ObjectCategoryDeletedEventArgs(name, entry));
          }
          else if (entry.USNChanged == entry.USNCreated)
          {
            Raise(this.ObjectCategoryAdded, new ObjectCategoryAddedEventArgs(name, entry));
          }
          else
          {
            Raise(this.ObjectCategoryModified, new ObjectCategoryModifiedEventArgs(name, entry));
          }
        }
        catch (Exception ex)
        {
          Log.Error("The directory change of " + entry.DistinguishedName + " could not be handled", ex, this);
        }
      }
    }

    private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
    {
      if (handler != null)
      {
        // The handler arrives as a parameter, so a subscriber that unsubscribes between the null
        // check and this call cannot turn it null.
        handler(this, args);
      }
    }
  }
}
