// Stand-in for small helpers of the host CMS kernel: FormatWith, per-thread data, MainUtil.GetBool,
// the settings reader (appSettings) and the user wrapper.
namespace Sitecore.StringExtensions
{
  public static class StringExtensions
  {
    public static string FormatWith(this string format, params object[] args)
    {
      return string.Format(format, args);
    }
  }
}

namespace Sitecore.Threading
{
  using System.Collections;

  public static class ThreadData
  {
    [System.ThreadStatic]
    private static Hashtable data;

    public static object GetData(string name)
    {
      return data == null ? null : data[name];
    }

    public static void SetData(string name, object value)
    {
      (data = data ?? new Hashtable())[name] = value;
    }
  }
}

namespace Sitecore
{
  public static class MainUtil
  {
    public static bool GetBool(string value, bool defaultValue)
    {
      switch ((value ?? string.Empty).Trim().ToLowerInvariant())
      {
        case "1":
        case "true":
          return true;
        case "0":
        case "false":
          return false;
        default:
          return defaultValue;
      }
    }
  }
}

namespace Sitecore.Configuration
{
  using System.Configuration;

  public static class Settings
  {
    public static string GetSetting(string name, string defaultValue)
    {
      return ConfigurationManager.AppSettings[name] ?? defaultValue;
    }
  }
}

namespace Sitecore.Security.Accounts
{
  using System.Web.Security;

  public class MembershipUserWrapper : MembershipUser
  {
    public MembershipUserWrapper(MembershipUser innerUser)
    {
      this.InnerUser = innerUser;
    }

    public MembershipUser InnerUser { get; private set; }

    /// <summary>
    /// Only UserName comes from the inner user here, while the kernel's wrapper forwards the other
    /// members too.
    /// </summary>
    public override string UserName
    {
      get { return this.InnerUser.UserName; }
    }
  }
}
