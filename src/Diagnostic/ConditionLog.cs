/*
 * Writes Sitecore debug log messages only when Settings.Debug is on, reading the flag anew on
 * every call.
 */
namespace LightLDAP.Diagnostic
{
  using LightLDAP.Configurations;

  using Sitecore.Diagnostics;

  public static class ConditionLog
  {
    public static void Debug(string messageFormat, params object[] args)
    {
      Debug(messageFormat, Settings.Debug, args);
    }

    /// <summary>
    /// Formatting happens only when logging is enabled, so its cost and any format error arise only
    /// then.
    /// </summary>
    private static void Debug(string messageFormat, bool logVerbosely, params object[] args)
    {
      if (logVerbosely)
      {
        Log.Debug(string.Format(messageFormat, args));
      }
    }

    public static void Debug(string message)
    {
      Debug(message, Settings.Debug);
    }

    private static void Debug(string message, bool logVerbosely)
    {
      if (logVerbosely)
      {
        Log.Debug(message);
      }
    }
  }
}
