/*
 * Immutable snapshot of a membership user's fields, kept in the user cache. Every value is set
 * once by the constructor, which also computes the size estimate returned by GetDataLength. The
 * two explicit conversions copy the same thirteen values from Sitecore or ASP.NET membership
 * users.
 */
namespace LightLDAP.Data
{
  using System;
  using System.Web.Security;
  using LightLDAP.Caching;
  using LightLDAP.Configurations;

  using Sitecore.Caching;

  public class UserDefinition : ICacheable
  {
    /// <summary>
    /// Computed once; no property changes afterwards, which matches Immutable always reporting
    /// true.
    /// </summary>
    private readonly int dataLength;

    public UserDefinition(string providerName, string userName, object providerUserKey, string email, string passwordQuestion, string comment, bool isApproved, bool isLockedOut, DateTime creationDate, DateTime lastLoginDate, DateTime lastActivityDate, DateTime lastPasswordChangedDate, DateTime lastLockoutDate)
    {
      // Cacheable starts true; its public setter lets callers change it later.
      this.Cacheable = true;
      this.ProviderName = providerName;
      this.UserName = userName;
      this.ProviderUserKey = providerUserKey;
      this.Email = email;
      this.PasswordQuestion = passwordQuestion;
      this.Comment = comment;
      this.IsApproved = isApproved;
      this.IsLockedOut = isLockedOut;
      this.CreationDate = creationDate;
      this.LastLoginDate = lastLoginDate;
      this.LastActivityDate = lastActivityDate;
      this.LastPasswordChangedDate = lastPasswordChangedDate;
      this.LastLockoutDate = lastLockoutDate;
      // Characters of each string plus fixed sizes; null email, question or comment count as zero,
      // but a null providerName or userName throws. Example: "ad" and "bob" with no other strings
      // give 2+3+28+2*1+5*8+8 = 83.
      dataLength = providerName.Length + userName.Length + Size.SecurityIdentifierSize
        + (email ?? string.Empty).Length + (passwordQuestion ?? string.Empty).Length + (comment ?? string.Empty).Length
        + 2 * Size.BoolSize + 5 * Size.DateTimeSize + Size.LongSize;
    }

    public static explicit operator UserDefinition(SitecoreADMembershipUser user)
    {
      return new UserDefinition(user.ProviderName, user.UserName, user.ProviderUserKey, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreationDate, user.LastLoginDate, user.LastActivityDate, user.LastPasswordChangedDate, user.LastLockoutDate);
    }

    /// <summary>
    /// PartialDataSource.UpdateUser uses this to store any membership user as a snapshot.
    /// </summary>
    public static explicit operator UserDefinition(MembershipUser user)
    {
      return new UserDefinition(user.ProviderName, user.UserName, user.ProviderUserKey, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreationDate, user.LastLoginDate, user.LastActivityDate, user.LastPasswordChangedDate, user.LastLockoutDate);
    }

    private void InvokeDataLengthChanged(ICacheable obj)
    {
      DataLengthChangedDelegate handler = DataLengthChanged;
      if (handler != null)
      {
        handler(obj);
      }
    }

    public string ProviderName { get; private set; }

    public string UserName { get; private set; }

    public object ProviderUserKey { get; private set; }

    public string Email { get; private set; }

    public string PasswordQuestion { get; private set; }

    public string Comment { get; private set; }

    public bool IsApproved { get; private set; }

    public bool IsLockedOut { get; private set; }

    public DateTime CreationDate { get; private set; }

    public DateTime LastLoginDate { get; private set; }

    public DateTime LastActivityDate { get; private set; }

    public DateTime LastPasswordChangedDate { get; private set; }

    public DateTime LastLockoutDate { get; private set; }

    public event DataLengthChangedDelegate DataLengthChanged;

    public long GetDataLength()
    {
      return dataLength;
    }

    public bool Cacheable { get; set; }

    public bool Immutable
    {
      get { return true; }
    }
  }
}
