/*
 * Holds the message texts that the membership and role code writes to logs and errors. Most are
 * composite format strings whose numbered placeholders GetString fills in order. The rest are
 * fixed sentences that GetString returns unchanged when it gets no arguments.
 */
namespace LightLDAP.Resources
{
  /// <summary>
  /// Message texts; GetString formats a text with the arguments given and returns any other name as it is.
  /// </summary>
  internal static class SR
  {
    /// <summary>
    /// Placeholders fill by position, so GetString(CREATE_USER_START, 3, 4) yields "CreateUser(3,
    /// 4) started."; passing fewer arguments than the highest placeholder index makes string.Format
    /// throw FormatException.
    /// </summary>
    public const string CREATE_USER_START = "CreateUser({0}, {1}) started.";
    public const string CREATE_USER_DONE = "CreateUser: user {0} created.";
    public const string CREATE_USER_FAILED = "CreateUser: the user was not created.";
    public const string DUPLICATED_EMAIL = "The e-mail address is already in use.";
    public const string FIND_USERS_BY_EMAIL_START = "FindUsersByEmail({0}, {1}, {2}) started.";
    public const string FIND_USERS_BY_EMAIL_END = "FindUsersByEmail: {0} users found.";
    public const string FIND_USERS_BY_NAME_START = "FindUsersByName({0}, {1}, {2}) started.";
    public const string FIND_USERS_BY_NAME_END = "FindUsersByName: {0} users found.";
    public const string GET_ALL_USERS_START = "GetAllUsers({0}, {1}) started.";
    public const string GET_ALL_USERS_END = "GetAllUsers: {0} users found.";
    /// <summary>
    /// This text reports a missing role, not a general start message.
    /// </summary>
    public const string GET_ROLE_MEMBERS = "GetRoleMembers: role {0} not found.";
    public const string GET_ROLE_MEMBERS_CONTAINS = "GetRoleMembers: members of {0} matching {1} found.";
    public const string GET_ROLE_MEMBERS_SEARCH = "GetRoleMembers: searching nested groups.";
    public const string GET_USER_START = "GetUser({0}, {1}) started.";
    public const string GET_USER_FOUND = "GetUser: user {0} found.";
    public const string GET_USER_NOT_FOUND = "GetUser: user not found.";
    public const string GET_USER_PK_START = "GetUser by key ({0}, {1}) started.";
    public const string GET_USER_PK_FOUND = "GetUser by key: user {0} found.";
    public const string GET_USER_PK_NOT_FOUND = "GetUser by key: user not found.";
    public const string GET_USER_MEMBERSHIP_NESTED = "GetRolesForUser: reading the parent roles of {0}.";
    public const string GET_USER_MEMBERSHIP_PRIMARY = "GetRolesForUser: primary group {0} added for {1}.";
    public const string GET_USER_MEMBERSHIP_INDIRECT = "GetRolesForUser: reading the indirect roles of {0}.";
    public const string NOT_INITIALIZED = "The provider is not initialized.";
    public const string PAGE_INDEX_INVALID = "The page index must not be negative.";
    /// <summary>
    /// The text describes the product of page index and page size going past Int32.MaxValue. It
    /// differs from PAGE_INDEX_INVALID and PAGE_SIZE_INVALID, which cover a single bad value.
    /// </summary>
    public const string PAGE_INVALID = "The page index and page size give a record index above Int32.MaxValue.";
    public const string PAGE_SIZE_INVALID = "The page size must be at least 1.";
    public const string ROLE_NOT_EXIST = "The role '{0}' does not exist.";
    public const string SEARCH_NOT_SUPPORTED = "Search methods are not enabled (enableSearchMethods).";
    public const string UPDATE_USER_START = "UpdateUser({0}) started.";
    public const string UPDATE_USER_COMMENT = "UpdateUser: empty comment replaced with '{0}'.";
    public const string UPDATE_USER_DONE = "UpdateUser: user {0} done.";
    public const string USER_CONTAINS_BACKSLASH = "The user name '{0}' must not contain a backslash.";
    public const string USER_IN_ROLE_INDIRECT = "IsUserInRole: searching nested groups.";
    public const string USER_IN_ROLE_NOT_FOUND = "IsUserInRole: role {0} not found.";
    public const string USER_IN_ROLE_USER_FOUND = "IsUserInRole: {0} is a member of {1}.";
    public const string USER_MEMBEROF_FOUND = "GetRolesForUser: memberOf of {0} read.";
    public const string USER_PRIMARY_GROUP_FOUND = "Primary group {0} found for {1}.";
    public const string USER_PRIMARY_GROUP_FOUND_USER = "Primary group: user {0} found.";
    public const string USER_PRIMARY_GROUP_START = "Primary group: searching the token groups of {0}.";

    /// <summary>
    /// The choice rests only on the argument count. With no arguments the text is never parsed for
    /// braces, so a fixed sentence is safe to return even if it held a literal brace. An explicit
    /// null array makes args.Length throw NullReferenceException.
    /// </summary>
    public static string GetString(string name, params object[] args)
    {
      // GetString(GET_ALL_USERS_END, 5) gives "GetAllUsers: 5 users found.", while
      // GetString(NOT_INITIALIZED) returns that constant as it is.
      return args.Length == 0 ? name : string.Format(name, args);
    }
  }
}
