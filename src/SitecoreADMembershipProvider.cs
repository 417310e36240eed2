namespace LightLDAP
{
  using LightLDAP.ActiveDirectory;
  using LightLDAP.Common;
  using LightLDAP.Configurations;
  using LightLDAP.Data;
  using LightLDAP.Diagnostic;
  using LightLDAP.DataSource;
  using LightLDAP.Helpers;
  using LightLDAP.Pipelines.InitializeAdEntry;
  using LightLDAP.Resources;
  using LightLDAP.Utility;
  using Sitecore;
  using Sitecore.Diagnostics;
  using Sitecore.Pipelines;
  using Sitecore.Security.Accounts;
  using Sitecore.StringExtensions;
  using System;
  using System.Collections.Specialized;
  using System.Configuration.Provider;
  using System.Diagnostics.CodeAnalysis;
  using System.DirectoryServices;
  using System.Runtime.InteropServices;
  using System.Security.Permissions;
  using System.Security.Principal;
  using System.Web.Security;
  using DirectoryEntry = System.DirectoryServices.DirectoryEntry;

  /// <summary>
  /// Membership provider for the corporate directory that wraps an inner AD provider and applies a
  /// global custom filter and a per-user cache to every operation. Members return empty or failed
  /// results until Initialize succeeds.
  /// </summary>
  public class SitecoreADMembershipProvider : MembershipProvider
  {
    #region Fields

    protected bool initialized;

    protected MembershipProviderSettings settings;

    protected PartialDataSource source;

    #endregion

    #region Constructors and Destructors

    public SitecoreADMembershipProvider() : this(new AdMembershipProvider())
    {
    }

    /// <summary>
    /// The settings object is created here but stays unfilled until Initialize runs.
    /// </summary>
    public SitecoreADMembershipProvider(IAdMembershipProvider innerProvider)
    {
      this.InnerProvider = innerProvider;
      this.settings = new MembershipProviderSettings();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Processes a request to update the password for a membership user.
    /// </summary>
    /// <param name="username"></param>
    /// <param name="oldPassword"></param>
    /// <param name="newPassword"></param>
    /// <exception cref="T:System.ArgumentException">
    ///   <paramref name="username" /> is an empty string ("").-or-
    ///   <paramref name="oldPassword" /> is an empty string ("").-or-
    ///   <paramref name="newPassword" /> is an empty string ("").</exception>
    /// <exception cref="T:System.ArgumentNullException">
    ///   <paramref name="username" /> is null.-or-
    ///   <paramref name="oldPassword" /> is null.-or-
    ///   <paramref name="newPassword" /> is null.</exception>
    /// <exception cref="T:System.Configuration.Provider.ProviderException">The length of the <paramref name="newPassword" /> parameter is less than the value of the <see cref="P:System.Web.Security.MembershipProvider.MinRequiredPasswordLength" /> property.-or- The length of the <paramref name="newPassword" /> parameter is greater than the value of the <see cref="P:System.Web.Security.MembershipProvider.MaxPasswordLength" /> property.-or- The number of non-alphanumeric characters in the value of the <paramref name="newPassword" /> parameter is less than the value of the <see cref="P:System.Web.Security.MembershipProvider.MinRequiredNonAlphanumericCharacters" /> property.-or- The value of the <paramref name="newPassword" /> parameter does not match the regular expression included in the <see cref="P:System.Web.Security.MembershipProvider.PasswordStrengthRegularExpression" /> property.-or- The <paramref name="newPassword" /> parameter is not valid.  -or- The <paramref name="oldPassword" /> parameter is not correct.  -or- The <paramref name="username" /> parameter is invalid.  -or- There is a database error.-or-An attempt to change the password failed.</exception>


    public override bool ChangePassword(string username, string oldPassword, string newPassword)
    {
      // The global filter is checked first, so users outside it can never change their password.
      return this.initialized && this.ValidateGlobalFilter(username)
             && this.InnerProvider.ChangePassword(username, oldPassword, newPassword);
    }


    public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
    {
      return this.initialized && this.ValidateGlobalFilter(username)
             && this.InnerProvider.ChangePasswordQuestionAndAnswer(username, password, newPasswordQuestion, newPasswordAnswer);
    }


    /// <summary>
    ///     Creates user
    /// </summary>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <param name="email"></param>
    /// <param name="passwordQuestion"></param>
    /// <param name="passwordAnswer"></param>
    /// <param name="isApproved"></param>
    /// <param name="providerUserKey"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    public override MembershipUser CreateUser(
      string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
    {
      ConditionLog.Debug(SR.GetString(SR.CREATE_USER_START), username, "******");
      if (!this.initialized)
      {
        status = MembershipCreateStatus.ProviderError;
        return null;
      }

      // When the inner provider demands a question and answer, fixed placeholders are passed so
      // the create call does not fail on missing values; anything the caller supplied is replaced.
      if (this.RequiresQuestionAndAnswer)
      {
        passwordQuestion = "undefined";
        passwordAnswer = "undefined";
      }

      var user = this.InnerProvider.CreateUser(username, password, email, passwordQuestion, passwordAnswer, isApproved, providerUserKey, out status);

      if (user != null)
      {
        // The created directory entry is looked up again and passed through the
        // initializeAdUserEntry pipeline before the user is returned.
        this.SetCustomProperties(username);
        user = new SitecoreADMembershipUser(user, false);
        ConditionLog.Debug(SR.GetString(SR.CREATE_USER_DONE), user.UserName);
        return user;
      }

      ConditionLog.Debug(SR.GetString(SR.CREATE_USER_FAILED));
      return null;
    }


    /// <summary>
    ///     The delete user.
    /// </summary>
    /// <param name="username">
    ///     The username.
    /// </param>
    /// <param name="deleteAllRelatedData">
    ///     The delete all related data.
    /// </param>
    /// <returns>
    ///     The delete user.
    /// </returns>
    public override bool DeleteUser(string username, bool deleteAllRelatedData)
    {
      if (!this.initialized)
      {
        return false;
      }

      // A user should have a username so this shouldn't be null or empty. Because this should be checked (and if need be corrected)
      // before saving a user, an exception is thrown if the username is invalid.
      CheckUtil.CheckParameter(ref username, true, true, this.settings.MaxUsernameLength, "username");

      if (this.settings.UserNameIsUpn && username.IndexOf('\\') != -1)
      {
        throw new ArgumentException(SR.GetString(SR.USER_CONTAINS_BACKSLASH, username));
      }

      var userEntry = this.GetUserEntryByUserName(username);

      // could be that the membership system can still delete a user when they
      // don't have a corresponding AD entry
      if (userEntry == null)
      {
        return false;
      }

      try
      {
        IDirectoryEntry userParentEntry;
        try
        {
          userParentEntry = userEntry.Parent;
          if (userParentEntry == null)
          {
            return false;
          }

          using (userParentEntry)
          {
            userParentEntry.Children.Remove(userEntry);
          }
        }
        catch (COMException e)
        {
          // We're probably not able to find a valid userEntry under
          // this.settings.DeleteUserScope. That is, the GetUserEntryByUserName
          // call found a user, but it must not be within the specified scope.
          //
          // Ideally we'd throw an ArgumentException instead. This isn't possible
          // since we can't distinguish COMExceptions.
          if (e.ErrorCode == unchecked((int)0x80072030))
            return false;
          else
            throw;
        }
      }
      finally
      {
        // The entry is disposed on every path, including the early false returns inside the try.
        userEntry.Dispose();
      }

      // The cache entry is dropped only after the directory removal has succeeded.
      this.source.RemoveUser(username);

      return true;
    }

    /// <summary>
    /// Gets a collection of membership users where the e-mail address contains the specified e-mail address to match.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.Web.Security.MembershipUserCollection" /> collection that contains a page of <paramref name="pageSize" /><see cref="T:System.Web.Security.MembershipUser" /> objects beginning at the page specified by <paramref name="pageIndex" />.
    /// </returns>
    /// <param name="pageIndex">The index of the page of results to return. <paramref name="pageIndex" /> is zero-based.</param><param name="emailToMatch">The e-mail address to search for.</param><param name="pageSize">The size of the page of results to return.</param><param name="totalRecords">The total number of matched users.</param><exception cref="T:System.NotSupportedException">The provider does not support this method. This exception occurs with the <see cref="T:System.Web.Security.SqlMembershipProvider" /> and the <see cref="T:System.Web.Security.ActiveDirectoryMembershipProvider" /> providers unless you specify <see langword="true" /> for the <see cref="P:System.Web.Security.ActiveDirectoryMembershipProvider.EnableSearchMethods" /> property.</exception><exception cref="T:System.ArgumentException">The <paramref name="pageIndex" /> is greater than or equal to <see cref="F:System.Int32.MaxValue" />.-or-The <paramref name="pageSize" /> is less than 1.-or- <paramref name="pageIndex" /> multiplied by <paramref name="pageSize" /> is greater than <see cref="F:System.Int32.MaxValue" />.</exception>
    ///   
    public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      ConditionLog.Debug(SR.GetString(SR.FIND_USERS_BY_EMAIL_START), emailToMatch, pageIndex, pageSize);
      if (!this.initialized)
      {
        totalRecords = 0;
        return new MembershipUserCollection();
      }

      this.ValidateSearchParameters(pageIndex, pageSize);

      string filter;
      if (emailToMatch != null)
      {
        // Escaping is applied unless an ambient EscapeBitHolder is present with EscapeBit turned
        // off, so a missing holder still escapes the e-mail.
        var escBitHolder = Switcher<EscapeBitHolder, EscapeBitHolder>.CurrentValue;
        filter = "({0}=*)({1}={2})".FormatWith(this.settings.AttributeMapUsername, this.settings.AttributeMapEmail, (escBitHolder == null) || escBitHolder.EscapeBit ? EscapeHelper.EscapeCharacters(emailToMatch, false) : emailToMatch);
      }
      else
      {
        // A null e-mail finds users that have a username but no e-mail attribute at all.
        filter = "(" + this.settings.AttributeMapUsername + "=*)(!(" + this.settings.AttributeMapEmail + "=*))";
      }

      var users = this.FindUsers(filter, Settings.DefaultSortKey, pageIndex, pageSize, out totalRecords, true);
      ConditionLog.Debug(SR.GetString(SR.FIND_USERS_BY_EMAIL_END), users.Count);
      return this.GetFormattedUsers(users);
    }



    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="pageIndex">
    /// </param>
    /// <param name="usernameToMatch">
    /// </param>
    /// <param name="pageSize">
    /// </param>
    /// <param name="totalRecords">
    /// </param>
    /// <exception cref="T:System.ArgumentNullException">
    /// <paramref name="usernameToMatch" /> is null.
    /// </exception>
    /// <exception cref="T:System.ArgumentException">
    /// The <paramref name="pageIndex" /> is greater than or equal to <see
    ///    cref="F:System.Int32.MaxValue" />.- or -The <paramref name="pageSize" /> is less than 1.- or-<paramref name="pageIndex" />
    /// multiplied by <paramref name="pageSize" /> is greater than <see cref="F:System.Int32.MaxValue" />.
    /// </exception>
    /// <exception cref="T:System.NotSupportedException">
    /// The provider does not support this method. This exception occurs with the <see
    ///    cref="T:System.Web.Security.SqlMembershipProvider" />
    /// and the <see cref="T:System.Web.Security.ActiveDirectoryMembershipProvider" /> providers unless you specify <see langword="true" />
    /// for the <see cref="P:System.Web.Security.ActiveDirectoryMembershipProvider.EnableSearchMethods" /> property.
    /// </exception>
    public override MembershipUserCollection FindUsersByName(
      string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
    {
      ConditionLog.Debug(SR.GetString(SR.FIND_USERS_BY_NAME_START), usernameToMatch, pageIndex, pageSize);
      if (!this.initialized)
      {
        totalRecords = 0;
        return new MembershipUserCollection();
      }

      this.ValidateSearchParameters(pageIndex, pageSize);

      // Same escaping rule as the e-mail search: escape unless a holder explicitly switches it
      // off. With escaping on, a "*" in the pattern stays a wildcard; parentheses are escaped.
      var escBitHolder = Switcher<EscapeBitHolder, EscapeBitHolder>.CurrentValue;
      var filter = "({0}={1})".FormatWith(this.settings.AttributeMapUsername, (escBitHolder == null) || escBitHolder.EscapeBit ? EscapeHelper.EscapeCharacters(usernameToMatch, false) : usernameToMatch);
      // A lone "*" lists all users and so takes the general size limit; any other pattern counts
      // as a narrowed search with the find limit.
      var users = this.FindUsers(filter, Settings.DefaultSortKey, pageIndex, pageSize, out totalRecords, usernameToMatch != "*");
      ConditionLog.Debug(SR.GetString(SR.FIND_USERS_BY_NAME_END), users.Count);
      return this.GetFormattedUsers(users);
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="pageIndex">
    /// </param>
    /// <param name="pageSize">
    /// </param>
    /// <param name="totalRecords">
    /// </param>
    /// <exception cref="T:System.ArgumentException">
    /// The <paramref name="pageIndex" /> is greater than or equal to <see
    ///    cref="F:System.Int32.MaxValue" />.- or -The <paramref name="pageSize" /> is less than 1.- or-The <paramref
    ///    name="pageIndex" /> multiplied by <paramref name="pageSize" /> is greater
    /// than <see cref="F:System.Int32.MaxValue" />.
    /// </exception>
    /// <exception cref="T:System.NotSupportedException">
    /// The provider does not support this method. This exception occurs with the <see
    ///    cref="T:System.Web.Security.SqlMembershipProvider" />
    /// and the <see cref="T:System.Web.Security.ActiveDirectoryMembershipProvider" /> providers unless you specify <see langword="true" />
    /// for the <see cref="P:System.Web.Security.ActiveDirectoryMembershipProvider.EnableSearchMethods" /> property.
    /// </exception>
    public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
    {
      ConditionLog.Debug(SR.GetString(SR.GET_ALL_USERS_START), pageIndex, pageSize);
      if (!this.initialized)
      {
        totalRecords = 0;
        return new MembershipUserCollection();
      }

      var users = this.FindUsersByName("*", pageIndex, pageSize, out totalRecords);
      ConditionLog.Debug(SR.GetString(SR.GET_ALL_USERS_END), users.Count);
      return this.GetFormattedUsers(users);
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    public override int GetNumberOfUsersOnline()
    {
      return !this.initialized ? 0 : this.InnerProvider.GetNumberOfUsersOnline();
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="username">
    /// </param>
    /// <param name="answer">
    /// </param>
    public override string GetPassword(string username, string answer)
    {
      return !this.initialized ? null : this.InnerProvider.GetPassword(username, answer);
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="username">
    /// </param>
    /// <param name="userIsOnline">
    /// </param>
    public override MembershipUser GetUser(string username, bool userIsOnline)
    {
      ConditionLog.Debug(SR.GetString(SR.GET_USER_START), username, userIsOnline);
      if (!this.initialized)
      {
        return null;
      }

      if (string.IsNullOrEmpty(username))
      {
        return null;
      }

      // The cache is checked before the global filter, so a cached user is returned without
      // re-running the directory filter check.
      var user = this.source.GetUser(username);
      if (user != null)
      {
        return user;
      }

      if (this.ValidateGlobalFilter(username))
      {
        user = this.InnerProvider.GetUser(username, userIsOnline);
      }

      if (user != null)
      {
        ConditionLog.Debug(SR.GetString(SR.GET_USER_FOUND), user.UserName);
        user = new SitecoreADMembershipUser(user, false);
        // Users read from the directory are wrapped and cached under the requested name, so later
        // lookups skip the directory.
        this.source.UpdateUser(username, user);
        return user;
      }

      ConditionLog.Debug(SR.GetString(SR.GET_USER_NOT_FOUND));
      return null;
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="providerUserKey">
    /// </param>
    /// <param name="userIsOnline">
    /// </param>
    public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
    {
      ConditionLog.Debug(SR.GetString(SR.GET_USER_PK_START), providerUserKey, userIsOnline);
      if (!this.initialized)
      {
        return null;
      }

      var user = this.InnerProvider.GetUser(providerUserKey, userIsOnline);

      if (user != null)
      {
        ConditionLog.Debug(SR.GetString(SR.GET_USER_PK_FOUND), user.UserName);
        user = new SitecoreADMembershipUser(user, false);
        // The key is the user name read from the directory, because a lookup by key has no user
        // name until the user is found.
        this.source.UpdateUser(user.UserName, user);
        return user;
      }

      ConditionLog.Debug(SR.GetString(SR.GET_USER_PK_NOT_FOUND));
      return null;
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="email">
    /// </param>
    public override string GetUserNameByEmail(string email)
    {
      return !this.initialized ? null : (this.ValidateGlobalFilterWithEmail(email) ? this.InnerProvider.GetUserNameByEmail(email) : null);
    }

    /// <summary>
    /// </summary>
    /// <param name="name">
    /// </param>
    /// <param name="config">
    /// </param>
    /// <exception cref="T:System.ArgumentNullException">
    /// <paramref name="config" /> is null.
    /// </exception>
    /// <exception cref="T:System.InvalidOperationException">
    /// An attempt is made to call <see cref="M:System.Configuration.Provider.ProviderBase.Initialize(System.String,System.Collections.Specialized.NameValueCollection)" /> on a provider after the provider has already
    /// been initialized.
    /// </exception>
    /// <exception cref="T:System.ArgumentException">
    /// The name of the provider is null or an empty string. -or- The length of the <paramref
    ///    name="name" />
    /// string is greater than 255.
    /// </exception>
    /// <exception cref="T:System.Configuration.Provider.ProviderException">
    /// The <see cref="T:System.Web.Security.ActiveDirectoryMembershipProvider" /> is not configured correctly. - or-The <see cref="T:System.Web.Security.ActiveDirectoryMembershipProvider" /> failed to
    /// properly initialize.
    /// </exception>
    [ExcludeFromCodeCoverage]
    public override void Initialize(string name, NameValueCollection config)
    {
      try
      {
        this.ApplicationName = config["applicationName"];

        // Settings are read before the custom keys are removed, so they still see those keys.
        this.settings.Initialize(config);

        // Removing custom settings to avoid a errors in invariant initialization
        config.Remove("serverPageTimeLimit");
        config.Remove("useNotification");

        try
        {
          // A failed inner initialization is tolerated; skip tells the hidden settings to fall
          // back rather than read from the inner provider.
          var skip = false;
          try
          {
            this.InnerProvider.Initialize(name, config);
          }
          catch (Exception)
          {
            skip = true;
          }

          try
          {
            this.settings.InitializeHidden(this.InnerProvider, skip);
            this.source = DataStorageContainer.GetPartialSource(
              this.settings.AdsPath, this.settings.UserName, this.settings.Password, this.settings.AttributeMapUsername, this.settings.UseNotification);
            // This flag is set only when settings and the cache source are ready. Every public
            // member checks it and returns an empty or failed result while it is false.
            this.initialized = true;
          }
          catch (Exception ex)
          {
            Sitecore.Diagnostics.Log.Error("The AD membership provider couldn't be initialized: " + ex.Message, ex, this);
          }

          // The base provider is still initialized when setup fails, so the provider is registered
          // but every call returns an empty or failed result.
          base.Initialize(name, config);
        }
        catch (Exception ex)
        {
          Sitecore.Diagnostics.Log.Error("The AD membership provider couldn't be initialized: " + ex.Message, ex, this);
        }
      }
      catch (Exception ex)
      {
        Sitecore.Diagnostics.Log.Error("AD:", ex, this);
        throw;
      }
    }

    /// <summary>
    /// Resets a user's password to a new, automatically generated password.
    /// </summary>
    /// <returns>
    /// The new password for the specified user.
    /// </returns>
    /// <param name="username">
    /// </param>
    /// <param name="answer">
    /// The answer to the user's password question.
    /// </param>
    public override string ResetPassword(string username, string answer)
    {
      Assert.ArgumentNotNullOrEmpty(username, "username");
      return !this.initialized ? null : (this.ValidateGlobalFilter(username) ? this.InnerProvider.ResetPassword(username, answer) : null);
    }


    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="username">
    /// </param>
    public override bool UnlockUser(string username)
    {
      if (!this.initialized)
      {
        return false;
      }

      if (!this.ValidateGlobalFilter(username))
      {
        return false;
      }

      var result = this.InnerProvider.UnlockUser(username);
      // The cache entry is dropped whatever the result, so the next read refetches the lockout
      // state.
      this.source.RemoveUser(username);
      return result;
    }


    /// <summary>
    /// </summary>
    /// <param name="user">
    /// </param>
    /// <exception cref="T:System.ArgumentException">
    /// The <paramref name="user" /> parameter is null.
    /// </exception>
    /// <exception cref="T:System.ArgumentException">
    /// An e-mail address for the <paramref name="user" /> parameter is null, the e-mail
    /// length is greater than the value in the <see cref="P:System.Web.Security.ActiveDirectoryMembershipProvider.MaxEmailLength" /> property,
    /// or the current provider requires a unique e-mail address and the e-mail address
    /// is already in use. -or- A property for the <paramref name="user" /> parameter
    /// is null or is invalid or cannot be verified.
    /// </exception>
    /// <exception cref="T:System.Configuration.Provider.ProviderException">
    /// The user cannot be found in the user store specified in the management connection
    /// string.
    /// </exception>
    /// <exception cref="T:System.Runtime.InteropServices.COMException">
    /// (<see cref="T:System.Runtime.InteropServices.COMException" />) An operational
    /// exception occurred when accessing the Active Directory service.
    /// </exception>
    /// <Permission cref="T:System.Security.Permissions.EnvironmentPermission">
    /// For the ability to read the LogonDomain Environment variable. Associated enumeration:<see
    ///    cref="F:System.Security.Permissions.PermissionState.Unrestricted" />
    /// </Permission>
    /// <PermissionSet>
    ///   <IPermission
    /// class="System.Security.Permissions.EnvironmentPermission" version="1"
    /// Unrestricted="true"/>
    /// </PermissionSet>
    public override void UpdateUser(MembershipUser user)
    {
      Assert.ArgumentCondition(user != null, "user", "user is null");

      ConditionLog.Debug(SR.GetString(SR.UPDATE_USER_START), user.UserName);

      // NOTE: This method in its original implementation is very weak and doesn't save values to Active Directory
      // thus we overloaded this method to support it

      // UpdateUser only updates the email, comment and IsApproved attributes
      // if IsApproved = false the user is disabled otherwise the is enabled (ACCOUNTDISABLE flag in UserAccountControl)

      if (!this.initialized)
      {
        return;
      }

      var adUser = user as SitecoreADMembershipUser;

      // A wrapped user is unwrapped to reach the inner AD user. Any other kind of user is ignored
      // and the call returns without saving.
      if ((adUser == null) && (user is MembershipUserWrapper))
      {
        adUser = (user as MembershipUserWrapper).InnerUser as SitecoreADMembershipUser;
      }

      if (adUser != null)
      {
        // An empty comment is replaced before saving.
        if (string.IsNullOrEmpty(adUser.Comment))
        {
          ConditionLog.Debug(SR.GetString(SR.UPDATE_USER_COMMENT), "Please enter a comment here");
          adUser.Comment = "Please enter a comment here";
        }

        if (this.UpdateUser(adUser))
        {
          // The cached user is dropped only when changes were actually written.
          this.source.RemoveUser(user.UserName);
        }

        ConditionLog.Debug(SR.GetString(SR.UPDATE_USER_DONE), adUser.UserName);
      }
    }

    /// <summary>
    /// </summary>
    /// <returns>
    /// </returns>
    /// <param name="username">
    /// </param>
    /// <param name="password">
    /// </param>
    /// <exception cref="T:System.ArgumentException">
    /// (<see cref="T:System.ArgumentException" />) is null or empty, or it exceeds the
    /// value of the MaxUsernameLength attribute.
    /// </exception>
    /// <Permission cref="T:System.Security.Permissions.EnvironmentPermission">
    /// For the ability to read the COMPUTERNAME environment variable. Associated enumeration:<see
    ///    cref="F:System.Security.Permissions.PermissionState.Unrestricted" />
    /// </Permission>
    /// <PermissionSet>
    ///   <IPermission
    /// class="System.Security.Permissions.EnvironmentPermission" version="1"
    /// Unrestricted="true"/>
    /// </PermissionSet>
    /// <exception cref="T:System.Security.SecurityException">
    /// An exception occurs when this user does not have permissions to the directory
    /// entry.
    /// </exception>
    /// <exception cref="T:System.InvalidOperationException">
    /// An exception occurs when a connection cannot be established to the specified
    /// Active Directory service.
    /// </exception>
    [DirectoryServicesPermission(SecurityAction.LinkDemand, Unrestricted = true)]
    [DirectoryServicesPermission(SecurityAction.InheritanceDemand, Unrestricted = true)]
    public override bool ValidateUser(string username, string password)
    {
      if (!this.initialized)
      {
        return false;
      }

      if (!this.ValidateGlobalFilter(username))
      {
        return false;
      }

      var result = this.InnerProvider.ValidateUser(username, password);
      if (result)
      {
        // A successful bind still fails for a disabled account, by returning its IsApproved value
        // of false. A failed bind drops the cached user so stale state is not served.
        var currentUser = this.source.GetUser(username) ?? this.GetUser(username, false);

        if ((currentUser != null) && !currentUser.IsApproved)
        {
          return currentUser.IsApproved;
        }
      }
      else
      {
        this.source.RemoveUser(username);
      }

      return result;
    }

    #endregion

    #region Methods

    /// <summary>
    /// The get user entry.
    /// </summary>
    /// <param name="filter">
    /// The filter.
    /// </param>
    /// <returns>
    /// </returns>
    /// <exception cref="T:System.Configuration.Provider.ProviderException">
    /// .
    /// </exception>
    private IDirectoryEntry GetUserEntry(string filter)
    {
      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        return searcher.FindOneEntry(this.settings.Root, filter, Settings.DeleteUserScope);
      }
    }

    /// <summary>
    /// The get user entry by email.
    /// </summary>
    /// <param name="email">
    /// The e-mail.
    /// </param>
    /// <returns>
    /// </returns>
    private IDirectoryEntry GetUserEntryByEmail(string email)
    {
      var filter = "(&(objectCategory=person)(objectClass=user)(" + this.settings.AttributeMapUsername + "=*)(" + this.settings.AttributeMapEmail + "="
                   + EscapeHelper.EscapeCharacters(email, false) + "))";
      return this.GetUserEntry(filter);
    }

    /// <summary>
    /// The get user entry by user name.
    /// </summary>
    /// <param name="username">
    /// The username.
    /// </param>
    /// <returns>
    /// </returns>
    private IDirectoryEntry GetUserEntryByUserName(string username)
    {
      var filter = "(&(objectCategory=person)(objectClass=user)({0}={1}))".FormatWith(this.settings.AttributeMapUsername, EscapeHelper.EscapeCharacters(username));
      return this.GetUserEntry(filter);
    }

    /// <summary>
    /// The set custom properties.
    /// </summary>
    /// <param name="username">
    /// The username.
    /// </param>
    private void SetCustomProperties(string username)
    {
      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        // The pipeline runs only with the default searcher, because it needs raw DirectoryEntry
        // objects; any other searcher skips it without an error.
        if (searcher is DefaultSearcher)
        {
          searcher.SearchRoot = this.settings.Root;
          searcher.Filter = "(&(objectCategory=person)(objectClass=user)({0}={1}))".FormatWith(this.settings.AttributeMapUsername, EscapeHelper.EscapeCharacters(username));
          var result = searcher.FindOne();
          if ((result != null) && (result.GetDirectoryEntry().InnerObject is DirectoryEntry))
          {
            var args = new InitializeAdEntryArgs((DirectoryEntry)result.GetDirectoryEntry().InnerObject, (DirectoryEntry)this.settings.Root.InnerObject);
            CorePipeline.Run("initializeAdUserEntry", args);
          }
        }
      }
    }

    /// <summary>
    /// The validate global filter.
    /// </summary>
    /// <param name="userName">
    /// User name.
    /// </param>
    /// <returns>
    /// True if user is valid, false if user is invalid.
    /// </returns>
    private bool ValidateGlobalFilter(string userName)
    {
      // With no global custom filter every name passes. Otherwise the user must be found by a
      // directory search, so a null or empty name fails.
      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        return string.IsNullOrEmpty(searcher.FilterProvider.CustomFilter)
               || (!string.IsNullOrEmpty(userName) && (this.GetUserEntryByUserName(userName) != null));
      }
    }

    /// <summary>
    /// The validate global filter with email.
    /// </summary>
    /// <param name="email">
    /// Email.
    /// </param>
    /// <returns>
    /// True if email is valid, false if email is invalid.
    /// </returns>
    private bool ValidateGlobalFilterWithEmail(string email)
    {
      // Same rule as ValidateGlobalFilter, applied to the e-mail attribute.
      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        return string.IsNullOrEmpty(searcher.FilterProvider.CustomFilter)
               || (!string.IsNullOrEmpty(email) && (this.GetUserEntryByEmail(email) != null));
      }
    }

    #endregion

    #region Methods

    private MembershipUserCollection FindUsers(
      string filter, string sortKey, int pageIndex, int pageSize, out int totalRecords, bool narrowSearch)
    {
      var users = new MembershipUserCollection();
      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        searcher.SearchRoot = this.settings.Root;
        this.SetProperties(searcher);

        // First item index on the page
        var pageMax = (pageIndex + 1) * pageSize;
        var pageMin = (pageMax - pageSize) + 1;

        searcher.Filter = "(&(objectCategory=person)(objectClass=user)" + filter + ")";
        if (Settings.EnableSorting)
        {
          searcher.Sort = new SortOption(sortKey, System.DirectoryServices.SortDirection.Ascending);
        }

        // A nonzero page size makes the directory search return results in pages instead of
        // stopping at the server's result cap.
        searcher.PageSize = 512;

        using (var results = searcher.FindAll())
        {
          var pageCount = 0;
          totalRecords = 0;

          // If were' temporarily setting size limit
          var sizeLimit = Switcher<SizeLimitHolder, SizeLimitHolder>.CurrentValue;
          var sizeLimitValue = -1;
          if (sizeLimit != null)
          {
            sizeLimitValue = sizeLimit.SizeLimit;
          }
          else
          {
            sizeLimitValue = narrowSearch ? Settings.FindSizeLimit : Settings.SizeLimit;
          }

          // Any failure during enumeration ends the loop silently; the users collected so far and
          // the count reached so far are returned as the result.
          try
          {
            var enumerator = results.GetEnumerator();
            while (enumerator.MoveNext())
            {
              pageCount++;

              // Every result is counted so totalRecords reflects the whole match set, but only the
              // ones inside the page window are converted into users.
              if ((pageCount >= pageMin) && (pageCount <= pageMax))
              {
                var user = this.GetMembershipUserFromSearchResult(enumerator.Current);
                users.Add(user);
              }

              // A size limit of zero or less means no limit; otherwise enumeration stops there, so
              // totalRecords never exceeds the limit even when more entries match.
              if (pageCount >= sizeLimitValue && sizeLimitValue > 0)
              {
                break;
              }
            }
          }
          catch (Exception)
          {
            // Need to catch exception s thrown if we are searching on a non-indexed field (such as comment)
            // and are doing paging
          }

          // If some entries in an AD change during enumeration then count can be
          // different from real count of users (that we are showing now on the
          // web page). Then our paging will go wrong way.
          totalRecords = pageCount;
          return users;
        }
      }
    }

    /// <summary>
    ///     The get formatted users.
    /// </summary>
    /// <param name="users">
    ///     The users.
    /// </param>
    /// <returns>
    ///     The get formatted users.
    /// </returns>
    private MembershipUserCollection GetFormattedUsers(MembershipUserCollection users)
    {
      var result = new MembershipUserCollection();

      SitecoreADMembershipUser user;
      foreach (MembershipUser currentUser in users)
      {
        // Last-login and last-activity dates are set to DateTime.MinValue for every listed user.
        user = new SitecoreADMembershipUser(
          currentUser.ProviderName,
          currentUser.UserName,
          currentUser.ProviderUserKey,
          currentUser.Email,
          currentUser.PasswordQuestion,
          currentUser.Comment,
          currentUser.IsApproved,
          currentUser.IsLockedOut,
          currentUser.CreationDate,
          DateTime.MinValue,
          DateTime.MinValue,
          currentUser.LastPasswordChangedDate,
          currentUser.LastLockoutDate,
          false);

        result.Add(user);

        // Search results are cached only when no change notification provider exists to keep the
        // cache current.
        if (this.source.NotificationProvider == null)
        {
          this.source.UpdateUser(user.UserName, user);
        }
      }

      return result;
    }

    /// <summary>
    ///     The get membership user from search result.
    /// </summary>
    /// <param name="res">
    /// The res.
    /// </param>
    /// <returns>
    ///     The get membership user from search result.
    /// </returns>
    private MembershipUser GetMembershipUserFromSearchResult(ISearchResult res)
    {
      var username = res.GetString(this.settings.AttributeMapUsername);

      var sidValue = (byte[])res.GetPropertyValue("objectSid");
      var sid = new SecurityIdentifier(sidValue, 0);

      var email = res.GetString(this.settings.AttributeMapEmail, false);
      var comment = res.GetString(ObjectAttribute.Comment, false);

      string passwordQuestion = null;
      if (this.settings.AttributeMapPasswordQuestion != null)
      {
        passwordQuestion = res.GetString(this.settings.AttributeMapPasswordQuestion, false);
      }

      var locked = false;

      bool isApproved;

      int uac;
      DateTime lockoutTime;

      if (this.settings.DirectoryType == AdDirectoryType.Ad)
      {
        uac = res.GetInt(ObjectAttribute.UserAccountControl);
        // Bit 0x2 of userAccountControl is the account-disabled flag; an account counts as
        // approved only when it is clear.
        isApproved = (uac & 0x2) == 0;

        if (res.Properties.Contains(ObjectAttribute.UserAccountControlComputed))
        {
          // Bit 0x10 of the computed account control value is the lockout flag; when that
          // attribute is absent, lockout is inferred from lockoutTime falling within the
          // configured lockout duration.
          if ((res.GetInt(ObjectAttribute.UserAccountControlComputed) & 0x10) != 0)
          {
            locked = true;
          }
        }
        else
        {
          if (res.Properties.Contains(ObjectAttribute.LockoutTime))
          {
            lockoutTime = res.GetDateTimeUtc(ObjectAttribute.LockoutTime);
            locked = (DateTime.UtcNow.Subtract(lockoutTime) <= this.settings.AdLockoutDuration);
          }
        }
      }
      else
      {
        // On the non-AD directory type an account is approved unless msDS-UserAccountDisabled is
        // present and true.
        isApproved = true;
        if (res.Properties.Contains(ObjectAttribute.MsDSUserAccountDisabled))
        {
          isApproved = !res.GetBool(ObjectAttribute.MsDSUserAccountDisabled);
        }

        if ((res.GetInt(ObjectAttribute.UserAccountControlComputed) & 0x10) != 0)
        {
          locked = true;
        }
      }

      var lastLockoutDate = this.settings.DefaultLastLockoutDate;
      if (locked)
      {
        lastLockoutDate = res.GetDateTimeLong(ObjectAttribute.LockoutTime);
      }

      var lockoutTimeDateTime = res.GetDateTimeLong(ObjectAttribute.LockoutTime, false);
      var lastFailedPasswordAnswerAttemptTime = res.GetDateTimeLong(this.settings.AttributeMapFailedPasswordAnswerLockoutTime);

      // A recent failed password-answer lockout also marks the user as locked. If the user is
      // already locked, the later of the two lockout times becomes the last lockout date.
      if (this.EnablePasswordReset && !string.IsNullOrEmpty(this.settings.AttributeMapFailedPasswordAnswerLockoutTime) && res.Properties.Contains(this.settings.AttributeMapFailedPasswordAnswerLockoutTime))
      {
        lockoutTime = res.GetDateTimeUtc(this.settings.AttributeMapFailedPasswordAnswerLockoutTime);
        if (DateTime.UtcNow.Subtract(lockoutTime) <= new TimeSpan(0, this.settings.PasswordAnswerAttemptLockoutDuration, 0))
        {
          if (locked)
          {
            if (DateTime.Compare(lockoutTime, lockoutTimeDateTime) > 0)
            {
              lastLockoutDate = lastFailedPasswordAnswerAttemptTime;
            }
          }
          else
          {
            locked = true;
            lastLockoutDate = lastFailedPasswordAnswerAttemptTime;
          }
        }
      }

      // Date & Time Attributes
      // DateCreated
      var dateCreated = res.GetDateTime(ObjectAttribute.WhenCreated).ToLocalTime();

      // Created, last-login and last-activity dates come from the entry's creation time and
      // DateTime.MinValue, because the directory does not track login or activity here; the
      // password-changed date is read from pwdLastSet.
      return new ActiveDirectoryMembershipUser(this.Name, username, sid, email, passwordQuestion, comment, isApproved, locked, dateCreated, DateTime.MinValue, DateTime.MinValue, res.GetDateTimeLong(ObjectAttribute.PwdLastSet), lastLockoutDate);
    }

    /// <summary>
    /// The is email unique.
    /// </summary>
    /// <param name="username">
    /// The username.
    /// </param>
    /// <param name="email">
    /// The email.
    /// </param>
    /// <param name="existing">
    /// The existing.
    /// </param>
    /// <returns>
    /// The is email unique.
    /// </returns>
    private bool IsEmailUnique(string username, string email, bool existing)
    {
      // When existing is true the user's own account is left out, so the search looks for the
      // e-mail on any other account; otherwise on any account.
      var nameFilter = existing ? "(!({0}={1}))".FormatWith(this.settings.AttributeMapUsername, EscapeHelper.EscapeCharacters(username)) : "({0}=*)".FormatWith(this.settings.AttributeMapUsername);
      var filter = "(&(objectCategory=person)(objectClass=user){0}({1}={2}))".FormatWith(nameFilter, this.settings.AttributeMapEmail, EscapeHelper.EscapeCharacters(email));

      using (var searcher = this.InnerProvider.GetAdSearcher())
      {
        return searcher.FindOne(this.settings.Root, filter) == null;
      }
    }

    /// <summary>
    ///     The set properties.
    /// </summary>
    /// <param name="searcher">
    ///     The searcher.
    /// </param>
    private void SetProperties(IDirectorySearcher searcher)
    {
      Assert.ArgumentNotNull(searcher, "searcher");
      // Every attribute read when building users must be listed here, or the search result will
      // not contain it.
      searcher.PropertiesToLoad.Add(this.settings.AttributeMapUsername);
      searcher.PropertiesToLoad.Add("objectSid");
      searcher.PropertiesToLoad.Add(this.settings.AttributeMapEmail);
      searcher.PropertiesToLoad.Add(ObjectAttribute.Comment);
      searcher.PropertiesToLoad.Add(ObjectAttribute.WhenCreated);
      searcher.PropertiesToLoad.Add(ObjectAttribute.PwdLastSet);
      searcher.PropertiesToLoad.Add(ObjectAttribute.UserAccountControlComputed);
      searcher.PropertiesToLoad.Add(ObjectAttribute.LockoutTime);

      if (this.settings.DirectoryType == AdDirectoryType.Ad)
      {
        searcher.PropertiesToLoad.Add(ObjectAttribute.UserAccountControl);
      }
      else
      {
        searcher.PropertiesToLoad.Add(ObjectAttribute.MsDSUserAccountDisabled);
      }

      if (this.EnablePasswordReset)
      {
        searcher.PropertiesToLoad.Add(this.settings.AttributeMapFailedPasswordAnswerCount);

        searcher.PropertiesToLoad.Add(this.settings.AttributeMapFailedPasswordAnswerTime);

        searcher.PropertiesToLoad.Add(this.settings.AttributeMapFailedPasswordAnswerLockoutTime);
      }

      if (this.settings.ClientSearchTimeout != -1)
      {
        // Both timeouts are configured in minutes, with -1 meaning unset; the page time limit
        // below is in seconds.
        searcher.ClientTimeout = new TimeSpan(0, this.settings.ClientSearchTimeout, 0);
      }

      if (this.settings.ServerSearchTimeout != -1)
      {
        searcher.ServerTimeLimit = new TimeSpan(0, this.settings.ServerSearchTimeout, 0);
      }

      if (this.settings.ServerPageTimeLimit != -1)
      {
        searcher.ServerPageTimeLimit = new TimeSpan(0, 0, this.settings.ServerPageTimeLimit);
      }

      // Add by default
      if (this.settings.AttributeMapPasswordQuestion != null)
      {
        searcher.PropertiesToLoad.Add(this.settings.AttributeMapPasswordQuestion);
      }
    }

    /// The update user.
    ///
    /// <summary>
    /// Modifies information about a user in the AD data store.
    /// </summary>
    /// <param name="adUser">
    /// (<see cref="ActiveDirectoryMembershipUser"/>) A MembershipUser that represents
    /// the user to update.
    /// </param>
    /// <exception cref="ProviderException">
    /// The user cannot be found in the user store specified in the management connection
    /// string.
    /// </exception>
    /// <exception cref="COMException">
    /// (<see cref="COMException"/>) An operational exception occurred when accessing
    /// the Active Directory service.
    /// </exception>
    /// <Permission cref="System.Security.Permissions.EnvironmentPermission">
    /// For the ability to read the LogonDomain Environment variable. Associated enumeration:<see
    ///    cref="System.Security.Permissions.PermissionState.Unrestricted" />
    /// </Permission>
    /// <PermissionSet>
    ///   <IPermission
    /// class="System.Security.Permissions.EnvironmentPermission" version="1"
    /// Unrestricted="true"/>
    /// </PermissionSet>
    private bool UpdateUser(SitecoreADMembershipUser adUser)
    {
      var email = adUser.Email;
      if (adUser.emailModified)
      {
        CheckUtil.CheckParameter(ref email, this.RequiresUniqueEmail, true, this.settings.MaxEmailLength, "Email");
      }

      string comment;
      if (adUser.commentModified)
      {
        comment = adUser.Comment;
        CheckUtil.CheckParameter(ref comment, false, false, this.settings.MaxCommentLength, "Comment");
      }

      // With no flagged change nothing is written and false is returned, so the caller keeps its
      // cached copy.
      if (adUser.emailModified || adUser.commentModified || adUser.isApprovedModified)
      {
        IDirectoryEntry ent = null;
        try
        {
          var filter = "(&(objectCategory=person)(objectClass=user)({0}={1}))".FormatWith(this.settings.AttributeMapUsername, EscapeHelper.EscapeCharacters(adUser.UserName));

          using (var searcher = this.InnerProvider.GetAdSearcher())
          {
            ent = searcher.FindOneEntry(this.settings.Root, filter);
          }

          if (ent == null)
          {
            throw new ProviderException(SR.GetString("Membership_UserNotFound"));
          }

          if (adUser.emailModified)
          {
            // A null e-mail removes the attribute rather than writing an empty value; a null
            // comment is handled the same way further on.
            if (email == null)
            {
              if (ent.Properties.Contains(this.settings.AttributeMapEmail))
              {
                ent.Properties[this.settings.AttributeMapEmail].Clear();
              }
            }
            else
            {
              // The uniqueness check runs only when an e-mail is set, and it throws before
              // CommitChanges, so none of the pending changes are saved.
              if (this.RequiresUniqueEmail && !this.IsEmailUnique(adUser.UserName, email, true))
              {
                throw new ProviderException(SR.GetString(SR.DUPLICATED_EMAIL));
              }

              ent.Properties[this.settings.AttributeMapEmail].Value = email;
            }
          }

          if (adUser.commentModified)
          {
            if (adUser.Comment == null)
            {
              if (ent.Properties.Contains(ObjectAttribute.Comment))
              {
                ent.Properties[ObjectAttribute.Comment].Clear();
              }
            }
            else
            {
              ent.Properties[ObjectAttribute.Comment].Value = adUser.Comment;
            }
          }

          if (adUser.isApprovedModified)
          {
            if (this.settings.DirectoryType == AdDirectoryType.Ad)
            {
              var uac = ent.GetInt(ObjectAttribute.UserAccountControl);
              if (adUser.IsApproved)
              {
                // Clearing bit 0x2 enables the account and setting it disables it; all other
                // userAccountControl bits are kept as read.
                uac &= ~0x2;
              }
              else
              {
                uac |= 0x2;
              }

              ent.Properties[ObjectAttribute.UserAccountControl].Value = uac;
            }
            else
            {
              // The non-AD directory type stores the opposite of IsApproved in its own disabled
              // attribute.
              ent.Properties[ObjectAttribute.MsDSUserAccountDisabled].Value = !adUser.IsApproved;
            }
          }

          ent.CommitChanges();

          // The change flags are reset only after a successful commit, so a failed commit leaves
          // them set and a later call retries the same fields.
          adUser.emailModified = false;
          adUser.commentModified = false;
          adUser.isApprovedModified = false;

          return true;
        }
        finally
        {
          if (ent != null)
          {
            ent.Dispose();
          }
        }
      }
      else
      {
        return false;
      }
    }

    ///
    /// <summary>
    /// Checks for null system parameters.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// If provider has not been initialized
    /// </exception>
    /// <exception cref="ArgumentException">
    /// If parameters are wrong.
    /// </exception>
    /// <exception cref="NotSupportedException">
    /// If provider isn't support this method.
    /// </exception>
    private void ValidateSearchParameters(int pageIndex, int pageSize)
    {
      // Can't search without connection to AD
      if (!this.initialized)
      {
        // Search methods throw when the provider is uninitialized, unlike the other members, which
        // return an empty result.
        throw new InvalidOperationException(SR.GetString(SR.NOT_INITIALIZED));
      }

      if (!this.settings.EnableSearchMethods)
      {
        throw new NotSupportedException(SR.GetString(SR.SEARCH_NOT_SUPPORTED));
      }

      // Check out of range exceptions
      if (pageIndex < 0)
      {
        throw new ArgumentException(SR.GetString(SR.PAGE_INDEX_INVALID), "pageIndex");
      }

      if (pageSize < 1)
      {
        throw new ArgumentException(SR.GetString(SR.PAGE_SIZE_INVALID), "pageSize");
      }

      // Index of the last record on the requested page, computed in long so the product cannot
      // overflow. Example: pageIndex 3, pageSize 50 gives 3*50 + 50 - 1 = 199; any result above
      // int.MaxValue is rejected before FindUsers multiplies the same values in int.
      long upperBound = ((long)pageIndex * pageSize) + pageSize - 1;
      if (upperBound > int.MaxValue)
      {
        throw new ArgumentException(SR.GetString(SR.PAGE_INVALID), "pageIndex and pageSize");
      }
    }
    #endregion

    #region Properties

    /// <summary>
    ///     Gets application name.
    /// </summary>
    /// <value>
    ///     The name of the application.
    /// </value>
    public override string ApplicationName { get; set; }

    /// <summary>
    ///     Gets a value indicating whether enable password reset.
    /// </summary>
    /// <value>
    ///     The enable password reset.
    /// </value>
    public override bool EnablePasswordReset
    {
      get
      {
        return this.InnerProvider.EnablePasswordReset;
      }
    }

    /// <summary>
    ///     Gets a value indicating whether enable password retrieval.
    /// </summary>
    /// <value>
    ///     The enable password retrieval.
    /// </value>
    public override bool EnablePasswordRetrieval
    {
      get
      {
        return this.InnerProvider.EnablePasswordRetrieval;
      }
    }

    public IAdMembershipProvider InnerProvider { get; private set; }

    /// <summary>
    ///     Gets maximum invalid password attempts.
    /// </summary>
    /// <value>
    ///     The max invalid password attempts.
    /// </value>
    public override int MaxInvalidPasswordAttempts
    {
      get
      {
        return this.InnerProvider.MaxInvalidPasswordAttempts;
      }
    }

    /// <summary>
    ///     Gets minimum required non-alphanumeric characters.
    /// </summary>
    /// <value>
    ///     The min required non-alphanumeric characters.
    /// </value>
    public override int MinRequiredNonAlphanumericCharacters
    {
      get
      {
        return this.InnerProvider.MinRequiredNonAlphanumericCharacters;
      }
    }

    /// <summary>
    ///     Gets minimum required password length.
    /// </summary>
    /// <value>
    ///     The min required password length.
    /// </value>
    public override int MinRequiredPasswordLength
    {
      get
      {
        return this.InnerProvider.MinRequiredPasswordLength;
      }
    }

    /// <summary>
    ///     Gets password attempt window.
    /// </summary>
    /// <value>
    ///     The password attempt window.
    /// </value>
    public override int PasswordAttemptWindow
    {
      get
      {
        return this.InnerProvider.PasswordAttemptWindow;
      }
    }

    /// <summary>
    ///     Gets password format.
    /// </summary>
    /// <value>
    ///     The password format.
    /// </value>
    public override MembershipPasswordFormat PasswordFormat
    {
      get
      {
        return this.InnerProvider.PasswordFormat;
      }
    }

    /// <summary>
    ///     Gets password strength regular expression.
    /// </summary>
    /// <value>
    ///     The password strength regular expression.
    /// </value>
    public override string PasswordStrengthRegularExpression
    {
      get
      {
        return this.InnerProvider.PasswordStrengthRegularExpression;
      }
    }

    /// <summary>
    ///     Gets a value indicating whether requires question and answer.
    /// </summary>
    /// <value>
    ///     The requires question and answer.
    /// </value>
    public override bool RequiresQuestionAndAnswer
    {
      get
      {
        return this.InnerProvider.RequiresQuestionAndAnswer;
      }
    }

    /// <summary>
    ///     Gets a value indicating whether requires unique email.
    /// </summary>
    /// <value>
    ///     The requires unique email.
    /// </value>
    public override bool RequiresUniqueEmail
    {
      get
      {
        return this.InnerProvider.RequiresUniqueEmail;
      }
    }

    #endregion

  }
}
