// Stand-in for the host CMS kernel's Assert: each check throws when its condition fails.
namespace Sitecore.Diagnostics
{
  using System;

  public static class Assert
  {
    public static void ArgumentNotNull(object argument, string argumentName)
    {
      if (argument == null)
      {
        throw new ArgumentNullException(argumentName);
      }
    }

    public static void ArgumentNotNullOrEmpty(string argument, string argumentName)
    {
      ArgumentNotNull(argument, argumentName);
      ArgumentCondition(argument.Length > 0, argumentName, "Empty argument");
    }

    public static void ArgumentCondition(bool condition, string argumentName, string message)
    {
      if (!condition)
      {
        throw new ArgumentException(message, argumentName);
      }
    }

    public static void IsNotNullOrEmpty(string value, string message)
    {
      IsTrue(!string.IsNullOrEmpty(value), message);
    }

    public static void IsNull(object value, string message)
    {
      IsTrue(value == null, message);
    }

    public static void IsTrue(bool condition, string message)
    {
      if (!condition)
      {
        throw new InvalidOperationException(message);
      }
    }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class NotNullAttribute : Attribute
  {
  }
}
