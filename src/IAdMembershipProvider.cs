/*
 * Contract through which the outer membership provider reaches the inner, directory-backed
 * provider. It covers the MembershipProvider configuration properties, Initialize, and the
 * single-user and password operations. The searcher and entry factories come from IAdProvider.
 * UpdateUser, DeleteUser and the finders are not part of it.
 */
namespace LightLDAP
{
  using System;
  using System.Collections.Specialized;
  using System.Web.Security;

  /// <summary>
  /// The inner membership provider as the outer provider calls it.
  /// </summary>
  public interface IAdMembershipProvider : IAdProvider
  {
    Type HiddenSettingsInType { get; }

    bool EnablePasswordReset { get; }

    bool EnablePasswordRetrieval { get; }

    bool EnableSearchMethods { get; }

    int MaxInvalidPasswordAttempts { get; }

    int MinRequiredNonAlphanumericCharacters { get; }

    int MinRequiredPasswordLength { get; }

    int PasswordAnswerAttemptLockoutDuration { get; }

    int PasswordAttemptWindow { get; }

    MembershipPasswordFormat PasswordFormat { get; }

    string PasswordStrengthRegularExpression { get; }

    bool RequiresQuestionAndAnswer { get; }

    bool RequiresUniqueEmail { get; }

    /// <summary>
    /// Takes the provider name and the configuration entries, as MembershipProvider.Initialize
    /// does.
    /// </summary>
    void Initialize(string name, NameValueCollection config);

    bool ChangePassword(string username, string oldPassword, string newPassword);

    bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer);

    MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status);

    int GetNumberOfUsersOnline();

    string GetPassword(string username, string answer);

    /// <summary>
    /// Looks the user up by name; the overload below looks it up by provider key.
    /// </summary>
    MembershipUser GetUser(string username, bool userIsOnline);

    MembershipUser GetUser(object providerUserKey, bool userIsOnline);

    string GetUserNameByEmail(string email);

    string ResetPassword(string username, string answer);

    bool UnlockUser(string userName);

    bool ValidateUser(string username, string password);
  }
}
