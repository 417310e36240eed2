/*
 * Extends the built-in Active Directory membership provider with a configurable custom search
 * filter. Initialize builds the filter from the customFilter setting before the base class sees
 * the config. Every searcher from GetAdSearcher carries that filter, so a searcher requested
 * before Initialize has no filter provider. The explicit IAdMembershipProvider members forward to
 * this class and its base.
 */
namespace LightLDAP
{
  using System.Collections.Specialized;
  using System.DirectoryServices;
  using System.Web.Security;

  using LightLDAP.ActiveDirectory;

  using Sitecore.Diagnostics;

  public class AdMembershipProvider : ActiveDirectoryMembershipProvider, IAdMembershipProvider, IAdProvider
  {
    private IFilterProvider customFilterProvider;

    public virtual System.Type HiddenSettingsInType
    {
      get
      {
        return typeof(ActiveDirectoryMembershipProvider);
      }
    }

    public virtual IDirectorySearcher GetAdSearcher()
    {
      return new DefaultSearcher { FilterProvider = customFilterProvider };
    }

    public virtual IDirectoryEntry GetDirectoryEntry(string connectionString, string user, string password, AuthenticationTypes types)
    {
      // Creating directory entries through this provider is not supported; every call throws.
      throw new System.NotSupportedException();
    }

    public override void Initialize(string name, NameValueCollection config)
    {
      // Built before base initialization, which rejects keys it does not know, so customFilter is
      // taken out of config here.
      customFilterProvider = new FilterProvider(config["customFilter"]);
      config.Remove("customFilter");
      base.Initialize(name, config);
    }

    #region IAdMembershipProvider

    void IAdMembershipProvider.Initialize(string name, NameValueCollection config)
    {
      this.Initialize(name, config);
    }

    bool IAdMembershipProvider.EnableSearchMethods
    {
      get { return this.EnableSearchMethods; }
    }

    int IAdMembershipProvider.PasswordAnswerAttemptLockoutDuration
    {
      get
      {
        return PasswordAnswerAttemptLockoutDuration;
      }
    }

    #endregion

  }
}
