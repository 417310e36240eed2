[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LightLDAP.Tests
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Configuration;
  using System.DirectoryServices;
  using System.Web.Security;
  using LightLDAP.Pipelines.InitializeAdEntry;

  /// <summary>
  /// The seeded directory (stubs/seed.ldif) as the tests reach it.
  /// </summary>
  internal static class Directory
  {
    public const string Password = "Passw0rd!";

    public static readonly string Path = ConfigurationManager.ConnectionStrings["dc"].ConnectionString;

    private static readonly Dictionary<string, SitecoreADMembershipProvider> Providers = new Dictionary<string, SitecoreADMembershipProvider>();

    /// <summary>
    /// The provider initialized as the host does it: "ad" with notification and search methods,
    /// "filtered" with a custom filter (members of Staff), "nonotify" without notification. Each binds
    /// with another name form, so each has its own cache.
    /// </summary>
    public static SitecoreADMembershipProvider Provider(string name = "ad")
    {
      lock (Providers)
      {
        SitecoreADMembershipProvider provider;
        if (!Providers.TryGetValue(name, out provider))
        {
          var config = Config("Administrator@corp.test", "enableSearchMethods", "true", "enablePasswordReset", "true", "attributeMapPasswordQuestion", "department", "attributeMapPasswordAnswer", "division");
          if (name == "filtered")
          {
            config = Config("CORP\\Administrator", "useNotification", "false", "customFilter", "(memberOf=CN=Staff,CN=Users,DC=corp,DC=test)");
          }
          else if (name == "nonotify")
          {
            config = Config("CN=Administrator,CN=Users,DC=corp,DC=test", "useNotification", "false", "enableSearchMethods", "true");
          }

          provider = new SitecoreADMembershipProvider();
          provider.Initialize(name, config);
          Providers[name] = provider;
        }

        return provider;
      }
    }

    public static NameValueCollection Config(string user, params string[] pairs)
    {
      var config = new NameValueCollection { { "connectionStringName", "dc" }, { "connectionUsername", user }, { "connectionPassword", "Adm1n!Pass" } };
      for (var i = 0; i < pairs.Length; i += 2)
      {
        config[pairs[i]] = pairs[i + 1];
      }

      return config;
    }

    public static DirectoryEntry Entry(string dn)
    {
      return new DirectoryEntry(Path.Substring(0, Path.LastIndexOf('/') + 1) + dn, "Administrator@corp.test", "Adm1n!Pass", AuthenticationTypes.None);
    }

    public static DirectoryEntry Root()
    {
      return new DirectoryEntry(Path, "Administrator@corp.test", "Adm1n!Pass", AuthenticationTypes.None);
    }

    /// <summary>
    /// Creates a user with a new name through the provider.
    /// </summary>
    public static MembershipUser NewUser(string mail = null, bool isApproved = true)
    {
      MembershipCreateStatus status;
      var user = Provider().CreateUser("t" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@corp.test", Password, mail, null, null, isApproved, null, out status);
      Xunit.Assert.Equal(MembershipCreateStatus.Success, status);
      return user;
    }
  }

  /// <summary>
  /// Processor of the initializeAdUserEntry pipeline, listed in App.config.
  /// </summary>
  public class RecordEntry
  {
    public static readonly List<InitializeAdEntryArgs> Runs = new List<InitializeAdEntryArgs>();

    public void Process(InitializeAdEntryArgs args)
    {
      lock (Runs)
      {
        Runs.Add(args);
      }
    }
  }
}
