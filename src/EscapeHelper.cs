/*
 * Escapes characters with special meaning in LDAP search filters into backslash-hex form; asterisk
 * escaping is optional so callers can keep wildcards.
 */
namespace LightLDAP
{
  using System.Collections.Generic;
  using System.Text;

  internal class EscapeHelper
  {
    public static string EscapeCharacters(string source)
    {
      return EscapeCharacters(source, true);
    }

    /// <summary>
    /// Null or empty input is returned as is; otherwise each table key is replaced throughout one
    /// shared buffer, one key after another.
    /// </summary>
    public static string EscapeCharacters(string source, bool escapeAsterisk)
    {
      if (string.IsNullOrEmpty(source))
      {
        return source;
      }

      var replacement = new Dictionary<string, string> { { "\\", "\\5c" }, { "\\/", "\\2f" }, { "(", "\\28" }, { ")", "\\29" } };

      if (escapeAsterisk)
      {
        replacement.Add("*", "\\2a"); 
      }

      var sb = new StringBuilder(source);
      foreach (var key in replacement.Keys)
      {
        sb.Replace(key, replacement[key]);
      }

      return sb.ToString();
    }
  }
}
