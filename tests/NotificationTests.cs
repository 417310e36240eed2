/*
 * Checks change notification from the live directory. One test changes a user's mail directly in
 * the directory and waits for the default provider's cached user to show it. The other test binds
 * its own DirectoryNotificationProvider on the domain root and waits for the event raised when a
 * user is deleted through the provider.
 */
namespace LightLDAP.Tests
{
  using System;
  using System.Threading;
  using LightLDAP.Helpers;
  using LightLDAP.Notification;
  using LightLDAP.Notification.Events;
  using LightLDAP.Utility;
  using Xunit;

  /// <summary>
  /// Change notification from the started directory.
  /// </summary>
  public class NotificationTests
  {
    [Fact]
    public void ADirectoryChangeEmptiesTheCachedUser()
    {
      var provider = Directory.Provider();
      var name = Directory.NewUser("first@corp.test").UserName;
      Assert.Equal("first@corp.test", provider.GetUser(name, false).Email);
      ProviderTests.SetMail(name, "second@corp.test");
      // Polls because the notification arrives asynchronously, and a provider without notification
      // would keep serving the stale cached mail.
      Assert.True(SpinWait.SpinUntil(() => provider.GetUser(name, false).Email == "second@corp.test", TimeSpan.FromSeconds(20)));
    }

    [Fact]
    public void DeletingAUserRaisesDeletedWithTheLastKnownParent()
    {
      var server = LDAPPathUtil.GetServer(Directory.Path);
      ObjectCategoryDeletedEventArgs deleted = null;
      var name = Directory.NewUser().UserName;
      using (var notification = new DirectoryNotificationProvider(ConnectionPool.GetConnection(server, "Administrator@corp.test", "Adm1n!Pass"), "DC=corp,DC=test", "sAMAccountName"))
      {
        notification.ObjectCategoryDeleted += (sender, e) => deleted = e;
        notification.Bind();
        Directory.Provider().DeleteUser(name, true);
        Assert.True(SpinWait.SpinUntil(() => deleted != null, TimeSpan.FromSeconds(20)));
      }

      // The event reports the sAMAccountName, the part of the user name before '@', and the parent
      // that the entry had before deletion.
      Assert.Equal(name.Split('@')[0], deleted.UserName);
      Assert.Equal("CN=Users,DC=corp,DC=test", deleted.LastKnownParent);
      Assert.NotNull(deleted.ObjectSID);
    }
  }
}
