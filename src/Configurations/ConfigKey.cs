namespace LightLDAP.Configurations
{
  public class ConfigKey
  {
    public static readonly string SizeLimitKey = "LDAP.SizeLimit";

    public static readonly string SortKey = "LDAP.SortKey";

    public static readonly string UserCacheSizeKey = "LDAP.Caching.UserCache";

    //Key for realization of MemberOf-cache size determination
    public static string MemberOfCacheSizeKey = "LDAP.Caching.MemberOfCache";

    //Key for realization of Members-cache size determination
    public static string MembersCacheSizeKey = "LDAP.Caching.MembersCache";

    public static string SettingsPropertyValueFactoryKey = "LDAP.SettingsPropertyValueFactory";

    public static string ReconnectPeriodKey = "LDAP.ReconnectPeriod";

    //Key for realization of notification timeout
    public static string NotificationTimeOutKey = "LDAP.NotificationTimeOut";

    //Key for realization of saving Comon name to Sitecore.Security.Account.FullName
    public static string FullNameKey = "LDAP.FullName";
    /// <summary>
    /// Setting names read from configuration; changing a string breaks existing configuration
    /// files.
    /// </summary>
    public static string DeleteScopeKey = "LDAP.DeleteScope";
    public static string FindSizeLimitKey = "LDAP.FindSizeLimit";
    public static string MaxValueRangeKey = "LDAP.MaxValueRange";
    public static string EnableSortingKey = "LDAP.EnableSorting";
    public static string DebugKey = "LDAP.Debug";
    public static string IndirectMembershipKey = "LDAP.IndirectMembership";
  }
}
