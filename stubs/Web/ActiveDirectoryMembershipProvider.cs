// Stand-in for System.Web.Security.ActiveDirectoryMembershipProvider and ActiveDirectoryMembershipUser
// (see README), which Mono has only as a stub that throws: reads its keys from the provider config,
// rejecting keys it does not know; keeps the private fields and the directoryInfo object that the outer
// provider reads by reflection; and serves the members the outer provider calls from the directory.
namespace System.Web.Security
{
  using System.Collections.Specialized;
  using System.Configuration;
  using System.Configuration.Provider;
  using System.DirectoryServices;
  using System.DirectoryServices.Protocols;
  using System.Linq;
  using System.Net;
  using System.Security.Cryptography;
  using System.Security.Principal;
  using System.Text;
  using System.Text.RegularExpressions;
  using Novell.Directory.Ldap;
  using AuthenticationTypes = System.DirectoryServices.AuthenticationTypes;

  public class ActiveDirectoryMembershipUser : MembershipUser
  {
    public ActiveDirectoryMembershipUser(string providerName, string name, object providerUserKey, string email, string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate, DateTime lastActivityDate, DateTime lastPasswordChangedDate, DateTime lastLockoutDate)
      : base(providerName, name, providerUserKey, email, passwordQuestion, comment, isApproved, isLockedOut, creationDate, lastLoginDate, lastActivityDate, lastPasswordChangedDate, lastLockoutDate)
    {
    }
  }

  public class ActiveDirectoryMembershipProvider : MembershipProvider
  {
    // The outer provider reads and sets the fields from here to usernameIsUPN by reflection.
    private DirectoryInformation directoryInfo;

    private bool initialized;

    private AuthType authTypeForValidation = AuthType.Basic;

    private System.DirectoryServices.Protocols.LdapConnection connection;

    private int maxEmailLength = 256;

    private int maxCommentLength = 1024;

    private int maxUsernameLength = 256;

    private bool usernameIsUPN;

    private string usernameAttribute;

    private string emailAttribute;

    private string questionAttribute;

    private string answerAttribute;

    private NameValueCollection options;

    public override string ApplicationName { get; set; }

    public bool EnableSearchMethods
    {
      get { return this.Bool("enableSearchMethods", false); }
    }

    public override bool EnablePasswordReset
    {
      get { return this.Bool("enablePasswordReset", false); }
    }

    public override bool EnablePasswordRetrieval
    {
      get { return false; }
    }

    public override int MaxInvalidPasswordAttempts
    {
      get { return this.Int("maxInvalidPasswordAttempts", 5); }
    }

    public override int MinRequiredNonAlphanumericCharacters
    {
      get { return this.Int("minRequiredNonalphanumericCharacters", 1); }
    }

    public override int MinRequiredPasswordLength
    {
      get { return this.Int("minRequiredPasswordLength", 7); }
    }

    public int PasswordAnswerAttemptLockoutDuration
    {
      get { return this.Int("passwordAnswerAttemptLockoutDuration", 30); }
    }

    public override int PasswordAttemptWindow
    {
      get { return this.Int("passwordAttemptWindow", 10); }
    }

    public override MembershipPasswordFormat PasswordFormat
    {
      get { return MembershipPasswordFormat.Hashed; }
    }

    public override string PasswordStrengthRegularExpression
    {
      get { return this.options["passwordStrengthRegularExpression"] ?? string.Empty; }
    }

    public override bool RequiresQuestionAndAnswer
    {
      get { return this.Bool("requiresQuestionAndAnswer", false); }
    }

    public override bool RequiresUniqueEmail
    {
      get { return this.Bool("requiresUniqueEmail", false); }
    }

    /// <summary>
    /// The real provider also accepts a connectionProtection key, but it is missing from this list,
    /// so a config that sets it is left in config and Initialize throws it as unrecognized.
    /// </summary>
    private static readonly string[] Keys =
    {
      "connectionStringName", "connectionUsername", "connectionPassword", "clientSearchTimeout", "serverSearchTimeout",
      "applicationName", "attributeMapUsername", "attributeMapEmail", "attributeMapPasswordQuestion", "attributeMapPasswordAnswer",
      "attributeMapFailedPasswordAnswerCount", "attributeMapFailedPasswordAnswerTime", "attributeMapFailedPasswordAnswerLockoutTime",
      "enablePasswordReset", "enableSearchMethods", "requiresQuestionAndAnswer", "requiresUniqueEmail", "maxInvalidPasswordAttempts",
      "passwordAttemptWindow", "passwordAnswerAttemptLockoutDuration", "minRequiredPasswordLength",
      "minRequiredNonalphanumericCharacters", "passwordStrengthRegularExpression"
    };

    /// <summary>
    /// Takes the keys it knows from config; the connection is made and the provider marked initialized
    /// only when no unknown key is left.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      base.Initialize(name, config);
      this.options = new NameValueCollection();
      foreach (var key in Keys.Where(k => config[k] != null))
      {
        this.options[key] = config[key];
        config.Remove(key);
      }

      var connectionString = ConfigurationManager.ConnectionStrings[this.options["connectionStringName"] ?? string.Empty];
      if (connectionString == null)
      {
        throw new ProviderException("The connection string named by connectionStringName was not found.");
      }

      var path = Ldap.ParsePath(connectionString.ConnectionString);
      this.directoryInfo = new DirectoryInformation(path[0], path[1], this.options["connectionUsername"], this.options["connectionPassword"], this.Int("clientSearchTimeout", -1), this.Int("serverSearchTimeout", -1));
      this.ApplicationName = this.options["applicationName"];
      this.usernameAttribute = this.options["attributeMapUsername"] ?? "userPrincipalName";
      this.usernameIsUPN = this.usernameAttribute == "userPrincipalName";
      this.emailAttribute = this.options["attributeMapEmail"] ?? "mail";
      this.questionAttribute = this.options["attributeMapPasswordQuestion"];
      this.answerAttribute = this.options["attributeMapPasswordAnswer"];

      var domain = this.directoryInfo.Open(Regex.Match(path[1], "DC=.*$", RegexOptions.IgnoreCase).Value);
      this.directoryInfo.adLockoutDuration = TimeSpan.FromTicks(-(long)domain.Properties["lockoutDuration"].Value);

      if (config.Count > 0)
      {
        throw new ProviderException("Unrecognized attribute: " + config.GetKey(0));
      }

      this.connection = this.directoryInfo.CreateNewLdapConnection(this.authTypeForValidation);
      this.initialized = true;
    }

    public override bool ValidateUser(string username, string password)
    {
      var user = string.IsNullOrEmpty(password) ? null : this.Find(username);
      if (user == null)
      {
        return false;
      }

      lock (this.connection)
      {
        try
        {
          this.connection.Bind(new NetworkCredential(user.GetDirectoryEntry().DistinguishedName, password));
          return true;
        }
        catch (System.DirectoryServices.Protocols.LdapException)
        {
          return false;
        }
      }
    }

    public override MembershipUser GetUser(string username, bool userIsOnline)
    {
      return this.ToUser(this.Find(username));
    }

    public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
    {
      var sid = (SecurityIdentifier)providerUserKey;
      var bytes = new byte[sid.BinaryLength];
      sid.GetBinaryForm(bytes, 0);
      return this.ToUser(this.Search("(objectSid=" + string.Concat(bytes.Select(b => "\\" + b.ToString("x2"))) + ")"));
    }

    public override string GetUserNameByEmail(string email)
    {
      var user = string.IsNullOrEmpty(email) ? null : this.ToUser(this.Search("(" + this.emailAttribute + "=" + Escape(email) + ")"));
      return user == null ? null : user.UserName;
    }

    public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
    {
      status = string.IsNullOrEmpty(username) || username.Length > this.maxUsernameLength ? MembershipCreateStatus.InvalidUserName
        : !this.IsValidPassword(password) ? MembershipCreateStatus.InvalidPassword
        : this.RequiresQuestionAndAnswer && string.IsNullOrEmpty(passwordQuestion) ? MembershipCreateStatus.InvalidQuestion
        : this.RequiresQuestionAndAnswer && string.IsNullOrEmpty(passwordAnswer) ? MembershipCreateStatus.InvalidAnswer
        : this.Find(username) != null ? MembershipCreateStatus.DuplicateUserName
        : this.RequiresUniqueEmail && this.GetUserNameByEmail(email) != null ? MembershipCreateStatus.DuplicateEmail
        : MembershipCreateStatus.Success;
      if (status != MembershipCreateStatus.Success)
      {
        return null;
      }

      var accountName = username.Split('@')[0];
      var attributes = new LdapAttributeSet
      {
        new LdapAttribute("objectClass", "user"),
        new LdapAttribute("sAMAccountName", accountName.Substring(0, Math.Min(20, accountName.Length))),
        Ldap.Attribute("unicodePwd", new object[] { Quoted(password) }),
        new LdapAttribute("userAccountControl", isApproved ? "512" : "514")
      };
      foreach (var value in new[] { Tuple.Create(this.usernameAttribute, username), Tuple.Create(this.emailAttribute, email), Tuple.Create(this.questionAttribute, passwordQuestion), Tuple.Create(this.answerAttribute, passwordAnswer) })
      {
        if (value.Item1 != null && value.Item2 != null && !value.Item1.Equals("sAMAccountName", StringComparison.OrdinalIgnoreCase))
        {
          attributes.Add(new LdapAttribute(value.Item1, value.Item2));
        }
      }

      try
      {
        var dn = "CN=" + Regex.Replace(username, @"[,+""\\<>;=#]", @"\$0") + "," + this.directoryInfo.containerDN;
        this.directoryInfo.Run(c => { c.Add(new LdapEntry(dn, attributes)); return true; });
      }
      catch (System.Runtime.InteropServices.COMException)
      {
        status = MembershipCreateStatus.ProviderError;
        return null;
      }

      return this.GetUser(username, false);
    }

    public override bool ChangePassword(string username, string oldPassword, string newPassword)
    {
      var user = this.ValidateUser(username, oldPassword) ? this.Find(username).GetDirectoryEntry() : null;
      if (user == null || !this.IsValidPassword(newPassword))
      {
        return false;
      }

      var changes = new[]
      {
        new LdapModification(LdapModification.DELETE, Ldap.Attribute("unicodePwd", new object[] { Quoted(oldPassword) })),
        new LdapModification(LdapModification.ADD, Ldap.Attribute("unicodePwd", new object[] { Quoted(newPassword) }))
      };
      return Ldap.Run(this.directoryInfo.server, user.DistinguishedName, oldPassword, c => { c.Modify(user.DistinguishedName, changes); return true; });
    }

    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
    {
      if (!this.ValidateUser(username, password))
      {
        return false;
      }

      var user = this.Find(username).GetDirectoryEntry();
      user.Properties[this.questionAttribute].Value = newPasswordQuestion;
      user.Properties[this.answerAttribute].Value = newPasswordAnswer;
      user.CommitChanges();
      return true;
    }

    public override string ResetPassword(string username, string answer)
    {
      if (!this.EnablePasswordReset)
      {
        throw new NotSupportedException("Password reset is not enabled (enablePasswordReset).");
      }

      var user = this.Find(username);
      if (user == null)
      {
        throw new ProviderException("The user was not found.");
      }

      if (this.RequiresQuestionAndAnswer && (this.answerAttribute == null || answer != (string)user.GetDirectoryEntry().Properties[this.answerAttribute].Value))
      {
        throw new MembershipPasswordException("The password answer is wrong.");
      }

      var bytes = new byte[12];
      using (var random = RandomNumberGenerator.Create())
      {
        random.GetBytes(bytes);
      }

      var password = "Aa1!" + Convert.ToBase64String(bytes);
      var entry = user.GetDirectoryEntry();
      entry.Properties["unicodePwd"].Value = Quoted(password);
      entry.CommitChanges();
      return password;
    }

    public override bool UnlockUser(string userName)
    {
      var user = this.Find(userName);
      if (user == null)
      {
        return false;
      }

      var entry = user.GetDirectoryEntry();
      entry.Properties["lockoutTime"].Value = 0L;
      entry.CommitChanges();
      return true;
    }

    /// <summary>
    /// The directory keeps no password that could be read back.
    /// </summary>
    public override string GetPassword(string username, string answer)
    {
      throw new NotSupportedException("Passwords cannot be read from the directory.");
    }

    public override int GetNumberOfUsersOnline()
    {
      throw new NotSupportedException("The number of users online cannot be read from the directory.");
    }

    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
      // Every call throws here, while the real provider deletes the user's entry and returns
      // whether one was found.
      throw new NotSupportedException();
    }

    public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      // Every call throws here, while the real provider searches by email when enableSearchMethods
      // is true and throws NotSupportedException only when it is false.
      throw new NotSupportedException();
    }

    public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      // Every call throws here, while the real provider searches by name when enableSearchMethods
      // is true and throws NotSupportedException only when it is false.
      throw new NotSupportedException();
    }

    public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
    {
      // Every call throws here, while the real provider pages through all users when
      // enableSearchMethods is true and throws NotSupportedException only when it is false.
      throw new NotSupportedException();
    }

    public override void UpdateUser(MembershipUser user)
    {
      // Every call throws here, while the real provider writes the user's email, comment and
      // approval back to the directory.
      throw new NotSupportedException();
    }

    private static byte[] Quoted(string password)
    {
      return Encoding.Unicode.GetBytes("\"" + password + "\"");
    }

    private static string Escape(string value)
    {
      return Regex.Replace(value ?? string.Empty, @"[\\*()\0]", m => "\\" + ((int)m.Value[0]).ToString("x2"));
    }

    private bool IsValidPassword(string password)
    {
      return password != null && password.Length >= this.MinRequiredPasswordLength
        && password.Count(c => !char.IsLetterOrDigit(c)) >= this.MinRequiredNonAlphanumericCharacters
        && Regex.IsMatch(password, this.PasswordStrengthRegularExpression);
    }

    private bool Bool(string key, bool defaultValue)
    {
      return this.options[key] == null ? defaultValue : bool.Parse(this.options[key]);
    }

    private int Int(string key, int defaultValue)
    {
      return this.options[key] == null ? defaultValue : int.Parse(this.options[key]);
    }

    private SearchResult Find(string username)
    {
      return string.IsNullOrEmpty(username) ? null : this.Search("(" + this.usernameAttribute + "=" + Escape(username) + ")");
    }

    private SearchResult Search(string filter)
    {
      if (!this.initialized)
      {
        throw new InvalidOperationException("The provider is not initialized.");
      }

      using (var searcher = new DirectorySearcher(this.directoryInfo.Open(this.directoryInfo.containerDN), "(&(objectCategory=person)(objectClass=user)" + filter + ")"))
      {
        searcher.PropertiesToLoad.AddRange(new[] { this.usernameAttribute, this.emailAttribute, this.questionAttribute, "objectSid", "comment", "userAccountControl", "msDS-User-Account-Control-Computed", "whenCreated", "pwdLastSet", "lockoutTime" });
        return searcher.FindOne();
      }
    }

    private MembershipUser ToUser(SearchResult result)
    {
      if (result == null)
      {
        return null;
      }

      Func<string, object> value = name => name != null && result.Properties[name].Count > 0 ? result.Properties[name][0] : null;
      var lockoutTime = (long)(value("lockoutTime") ?? 0L);
      return new ActiveDirectoryMembershipUser(
        this.Name,
        (string)value(this.usernameAttribute),
        new SecurityIdentifier((byte[])value("objectSid"), 0),
        (string)value(this.emailAttribute),
        (string)value(this.questionAttribute),
        (string)value("comment"),
        ((int)value("userAccountControl") & 0x2) == 0,
        ((int)value("msDS-User-Account-Control-Computed") & 0x10) != 0,
        ((DateTime)value("whenCreated")).ToLocalTime(),
        DateTime.MinValue,
        DateTime.MinValue,
        DateTime.FromFileTime((long)value("pwdLastSet")),
        lockoutTime == 0 ? new DateTime(1754, 1, 1, 0, 0, 0, DateTimeKind.Utc) : DateTime.FromFileTime(lockoutTime));
    }
  }

  /// <summary>
  /// The connection settings; the field and method names are those the outer provider reads.
  /// </summary>
  internal sealed class DirectoryInformation
  {
    internal readonly string server;

    internal int directoryType = 0;

    internal TimeSpan adLockoutDuration;

    internal int clientSearchTimeout;

    internal int serverSearchTimeout;

    internal string containerDN;

    internal AuthenticationTypes authenticationType = AuthenticationTypes.None;

    private readonly string username;

    private readonly string password;

    internal DirectoryInformation(string server, string containerDN, string username, string password, int clientSearchTimeout, int serverSearchTimeout)
    {
      this.server = server;
      this.containerDN = containerDN;
      this.username = username;
      this.password = password;
      this.clientSearchTimeout = clientSearchTimeout;
      this.serverSearchTimeout = serverSearchTimeout;
    }

    internal string GetADsPath(string dn)
    {
      return "LDAP://" + this.server + "/" + dn;
    }

    internal string GetUsername()
    {
      return this.username;
    }

    internal string GetPassword()
    {
      return this.password;
    }

    internal System.DirectoryServices.Protocols.LdapConnection CreateNewLdapConnection(AuthType authType)
    {
      var connection = new System.DirectoryServices.Protocols.LdapConnection(new LdapDirectoryIdentifier(this.server), new NetworkCredential(this.username, this.password), authType);
      connection.Bind();
      return connection;
    }

    internal DirectoryEntry Open(string dn)
    {
      return new DirectoryEntry(this.GetADsPath(dn), this.username, this.password, this.authenticationType);
    }

    internal T Run<T>(Func<Novell.Directory.Ldap.LdapConnection, T> operation)
    {
      return Ldap.Run(this.server, this.username, this.password, operation);
    }
  }
}
