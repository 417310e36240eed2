/*
 * Reads each LDAP setting from the Sitecore settings on every access, with no caching, and
 * converts it to the property's type; a missing key gives the default written in the call.
 */
namespace LightLDAP.Configurations
{
  using System;
  using System.DirectoryServices;

  using LightLDAP.Utility;

  /// <summary>
  /// The LDAP.* settings, read from the host's settings on every access; a missing key gives the default
  /// shown.
  /// </summary>
  public static class Settings
  {
    public static string DefaultSortKey
    {
      get { return Get(ConfigKey.SortKey, "sAMAccountName"); }
    }

    public static SearchScope DeleteUserScope
    {
      // Parsing ignores case, so "onelevel" gives OneLevel; a name that is not a SearchScope
      // member makes Enum.Parse throw.
      get { return (SearchScope)Enum.Parse(typeof(SearchScope), Get(ConfigKey.DeleteScopeKey, "Subtree"), true); }
    }

    public static bool EnableSorting
    {
      get { return StringUtil.GetBool(Get(ConfigKey.EnableSortingKey, null), false); }
    }

    /// <summary>
    /// Zero means no limit.
    /// </summary>
    public static int FindSizeLimit
    {
      get { return StringUtil.GetIntValue(Get(ConfigKey.FindSizeLimitKey, null), 0, true, 0); }
    }

    public static int SizeLimit
    {
      get { return StringUtil.GetIntValue(Get(ConfigKey.SizeLimitKey, null), 0, true, 0); }
    }

    public static long UserCacheSize
    {
      // A non-numeric value makes long.Parse throw on every read.
      get { return long.Parse(Get(ConfigKey.UserCacheSizeKey, "2000000")); }
    }

    public static long MemberOfCacheSize
    {
      get { return long.Parse(Get(ConfigKey.MemberOfCacheSizeKey, "2000000")); }
    }

    public static long MembersCacheSize
    {
      get { return long.Parse(Get(ConfigKey.MembersCacheSizeKey, "2000000")); }
    }

    public static int MaxValueRange
    {
      get { return StringUtil.GetIntValue(Get(ConfigKey.MaxValueRangeKey, null), 1500, false, 0); }
    }

    public static bool Debug
    {
      get { return StringUtil.GetBool(Get(ConfigKey.DebugKey, null), false); }
    }

    public static bool IndirectMembership
    {
      get { return StringUtil.GetBool(Get(ConfigKey.IndirectMembershipKey, null), false); }
    }

    /// <summary>
    /// A new instance of the value factory type named by the setting, SettingsPropertyValueFactory by default.
    /// </summary>
    public static ISettingsPropertyValueFactory SettingsPropertyValueInstance
    {
      get
      {
        // The default is the assembly-qualified name of SettingsPropertyValueFactory, so it
        // resolves with no setting present.
        var typeName = Get(ConfigKey.SettingsPropertyValueFactoryKey, typeof(SettingsPropertyValueFactory).AssemblyQualifiedName);
        // Passing true makes an unknown type name throw instead of giving null, and each read
        // creates a new instance through the type's parameterless constructor.
        return (ISettingsPropertyValueFactory)Activator.CreateInstance(Type.GetType(typeName, true));
      }
    }

    private static string Get(string key, string defaultValue)
    {
      return Sitecore.Configuration.Settings.GetSetting(key, defaultValue);
    }
  }
}
