/*
 * Caches directory data for one path and account: user records, each key's parent roles, and each
 * role's members. Getters return null on a miss, so callers know to query the directory. When
 * notification is requested and a provider is obtained, delete and modify events evict the
 * affected user name from all three caches; otherwise entries stay until callers remove or clear
 * them.
 */
namespace LightLDAP.DataSource
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Web.Security;

  using LightLDAP.Caching;
  using LightLDAP.Configurations;
  using LightLDAP.Data;
  using LightLDAP.Notification;
  using LightLDAP.Notification.Events;
  using LightLDAP.Utility;

  using Sitecore.Diagnostics;

  public class PartialDataSource
  {
    private readonly MemberOfCache memberOfCache;

    private readonly MembersCache membersCache;

    private readonly DirectoryNotificationProvider notificationProvider;

    private readonly UserCache userCache;

    /// <summary>
    /// The three caches share the key built from path and user but take separate size limits from
    /// Settings.
    /// </summary>
    internal PartialDataSource(string path, string user, string password, string attributeMapName, bool useNotification)
    {
      UseNotification = useNotification;
      userCache = new UserCache(LDAPPathUtil.GetUniqueKey(path, user), Settings.UserCacheSize);
      memberOfCache = new MemberOfCache(LDAPPathUtil.GetUniqueKey(path, user), Settings.MemberOfCacheSize);
      membersCache = new MembersCache(LDAPPathUtil.GetUniqueKey(path, user), Settings.MembersCacheSize);
      if (useNotification)
      {
        notificationProvider = DirectoryNotificationManager.GetProvider(path, user, password, attributeMapName);

        if (notificationProvider != null)
        {
          notificationProvider.ObjectCategoryAdded += OnObjectCategoryAdded;
          notificationProvider.ObjectCategoryDeleted += OnObjectCategoryDeleted;
          notificationProvider.ObjectCategoryModified += OnObjectCategoryModified;
          // Set only when a notification provider exists; otherwise FullOUPath stays null.
          FullOUPath = LDAPPathUtil.GetFullOUName(path).ToLower();
        }
      }
    }

    public string FullOUPath { get; private set; }

    public bool UseNotification { get; set; }

    /// <summary>
    /// Null when notification is off or no provider could be obtained, for example when the path
    /// has no DC part or binding failed.
    /// </summary>
    internal DirectoryNotificationProvider NotificationProvider
    {
      get { return notificationProvider; }
    }

    public IEnumerable<string> GetMembers(string role)
    {
      Assert.ArgumentNotNullOrEmpty(role, "role");
      return membersCache.GetMembers(role);
    }

    public IEnumerable<string> GetParentsRoles(string key)
    {
      Assert.ArgumentNotNullOrEmpty(key, "key");
      return memberOfCache.GetParentRoles(key);
    }

    public MembershipUser GetUser(string name)
    {
      UserDefinition user = userCache.GetObject(name);
      // A miss returns null; a hit goes through the explicit conversion to
      // SitecoreADMembershipUser.
      return user != null ? (SitecoreADMembershipUser)user : null;
    }

    /// <summary>
    /// Null means the name has no cached parent roles, so membership is unknown rather than false;
    /// otherwise true only for an exact, case-sensitive match of role.
    /// </summary>
    public bool? IsInRole(string name, string role)
    {
      Assert.ArgumentNotNullOrEmpty(role, "role");

      var result = memberOfCache.GetParentRoles(name);
      if (result != null)
      {
        return result.FirstOrDefault(s => s == role) != null;
      }

      return null;
    }

    public void RemoveMemberOf(string name)
    {
      memberOfCache.RemoveKeysContaining(name);
    }

    public void ClearMemberOf()
    {
      memberOfCache.Clear();
    }

    public void ClearMembers()
    {
      membersCache.Clear();
    }

    public void RemoveRole(string name)
    {
      membersCache.RemoveKeysContaining(name);
    }

    /// <summary>
    /// Evicts the user record and its parent roles but leaves role member lists untouched.
    /// </summary>
    public void RemoveUser(string name)
    {
      userCache.RemoveKeysContaining(name);
      memberOfCache.RemoveKeysContaining(name);
    }

    public void SetMembers(string role, IEnumerable<string> members)
    {
      membersCache.SetMembers(role, new UniqueList(members));
    }

    public void SetParentsRoles(string key, IEnumerable<string> roles)
    {
      memberOfCache.SetParentRoles(key, new UniqueList(roles));
    }

    /// <summary>
    /// The MembershipUser is converted to a UserDefinition snapshot before storing.
    /// </summary>
    public void UpdateUser(string name, MembershipUser user)
    {
      userCache.SetObject(name, (UserDefinition)user);
    }

    private void OnObjectCategoryAdded(object sender, ObjectCategoryAddedEventArgs e)
    {
    }

    /// <summary>
    /// Evicting the user name from all three caches makes the next lookup for that account go back
    /// to the directory.
    /// </summary>
    private void OnObjectCategoryDeleted(object sender, ObjectCategoryDeletedEventArgs e)
    {
      userCache.RemoveKeysContaining(e.UserName);
      memberOfCache.RemoveKeysContaining(e.UserName);
      membersCache.RemoveKeysContaining(e.UserName);
    }

    private void OnObjectCategoryModified(object sender, ObjectCategoryModifiedEventArgs e)
    {
      userCache.RemoveKeysContaining(e.UserName);
      memberOfCache.RemoveKeysContaining(e.UserName);
      membersCache.RemoveKeysContaining(e.UserName);
    }
  }
}
