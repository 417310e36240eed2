/*
 * Membership user that keeps internal flags for Email, Comment and IsApproved. The constructors'
 * valuesAreUpdated argument sets all three flags at once. True marks a copied user as changed in
 * all three values. False, which the conversion from UserDefinition uses, starts with none
 * changed. Any later assignment to one of the three properties sets its own flag.
 */
namespace LightLDAP
{
  using System;
  using System.Web.Security;

  using LightLDAP.Data;

  /// <summary>
  /// Membership user of the directory; setting Email, Comment or IsApproved flags that value as changed
  /// so UpdateUser writes only what was changed.
  /// </summary>
  public class SitecoreADMembershipUser : MembershipUser
  {
    /// <summary>
    /// Internal, so other classes in this assembly can read and reset them.
    /// </summary>
    internal bool emailModified;

    internal bool commentModified;

    internal bool isApprovedModified;

    /// <summary>
    /// Copies every value of another membership user; passing true marks all three tracked values
    /// as changed even when they equal the stored ones.
    /// </summary>
    public SitecoreADMembershipUser(MembershipUser user, bool valuesAreUpdated)
      : this(user.ProviderName, user.UserName, user.ProviderUserKey, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreationDate, user.LastLoginDate, user.LastActivityDate, user.LastPasswordChangedDate, user.LastLockoutDate, valuesAreUpdated)
    {
    }

    public SitecoreADMembershipUser(string providerName, string name, object providerUserKey, string email, string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate, DateTime lastActivityDate, DateTime lastPasswordChangedDate, DateTime lastLockoutDate, bool valuesAreUpdated)
      : base(providerName, name, providerUserKey, email, passwordQuestion, comment, isApproved, isLockedOut, creationDate, lastLoginDate, lastActivityDate, lastPasswordChangedDate, lastLockoutDate)
    {
      this.emailModified = valuesAreUpdated;
      this.commentModified = valuesAreUpdated;
      this.isApprovedModified = valuesAreUpdated;
    }

    public override string Email
    {
      get
      {
        return base.Email;
      }

      set
      {
        base.Email = value;
        // Set even when the value is unchanged, so assigning the same address again still marks
        // Email as changed.
        this.emailModified = true;
      }
    }

    public override string Comment
    {
      get
      {
        return base.Comment;
      }

      set
      {
        base.Comment = value;
        this.commentModified = true;
      }
    }

    public override bool IsApproved
    {
      get
      {
        return base.IsApproved;
      }

      set
      {
        base.IsApproved = value;
        this.isApprovedModified = true;
      }
    }

    public static explicit operator SitecoreADMembershipUser(UserDefinition user)
    {
      // A user built from a UserDefinition starts with all three change flags cleared.
      return new SitecoreADMembershipUser(user.ProviderName, user.UserName, user.ProviderUserKey, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreationDate, user.LastLoginDate, user.LastActivityDate, user.LastPasswordChangedDate, user.LastLockoutDate, false);
    }
  }
}
