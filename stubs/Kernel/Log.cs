// Stand-in for the host CMS kernel's Log: writes every entry to standard error.
namespace Sitecore.Diagnostics
{
  using System;

  public static class Log
  {
    public static void Debug(string message)
    {
      Console.Error.WriteLine("DEBUG " + message);
    }

    public static void Warn(string message, object owner)
    {
      Console.Error.WriteLine("WARN " + message);
    }

    public static void Error(string message, object owner)
    {
      Console.Error.WriteLine("ERROR " + message);
    }

    public static void Error(string message, Exception exception, object owner)
    {
      Error(message + Environment.NewLine + exception, owner);
    }
  }
}
