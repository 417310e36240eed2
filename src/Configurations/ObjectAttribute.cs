/*
 * Active Directory attribute names kept as constants, so queries and result lookups use one
 * spelling per attribute.
 */
namespace LightLDAP.Configurations
{
  public class ObjectAttribute
  {
    public static readonly string Comment = "comment";

    public static readonly string CommonName = "cn";

    public static readonly string DistinguishedName = "distinguishedName";

    public static readonly string GivenName = "givenName";

    public static readonly string GroupType = "groupType";

    public static readonly string IsDeleted = "isDeleted";

    public static readonly string LastKnowParent = "lastKnownParent";

    /// <summary>
    /// In Active Directory this holds a Windows file time stored as a large integer, the form
    /// DataHelper.GetDateTimeLong converts, mapping zero to DateTime.MinValue.
    /// </summary>
    public static readonly string LockoutTime = "lockoutTime";

    public static readonly string MemberOf = "memberOf";

    public static readonly string MsDSUserAccountDisabled = "msDS-UserAccountDisabled";

    /// <summary>
    /// A user's primaryGroupID matches the primaryGroupToken of its primary group, which Active
    /// Directory does not list in memberOf.
    /// </summary>
    public static readonly string PrimaryGroupID = "primaryGroupID";

    public static readonly string PrimaryGroupToken = "primaryGroupToken";

    public static readonly string PwdLastSet = "pwdLastSet";

    public static readonly string ObjectCategory = "objectCategory";

    public static readonly string ObjectSID = "objectsid";

    public static readonly string SAMAccountName = "sAMAccountName";

    /// <summary>
    /// A constructed attribute listing the SIDs of the object's transitive group memberships,
    /// nested groups included.
    /// </summary>
    public static readonly string TokenGroups = "tokenGroups";

    public static readonly string UserAccountControl = "userAccountControl";

    public static readonly string UserAccountControlComputed = "msDS-User-Account-Control-Computed";

    public static readonly string USNChanged = "usnchanged";

    public static readonly string USNCreated = "usncreated";

    public static readonly string WhenCreated = "whenCreated";
  }
}
