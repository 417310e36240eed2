// Part of the stand-in for System.DirectoryServices (see README): LDAP paths, binds, errors and values
// typed from the server's schema, over Novell.Directory.Ldap.
namespace System.DirectoryServices
{
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Text.RegularExpressions;
  using Novell.Directory.Ldap;

  internal static class Ldap
  {
    private static readonly Dictionary<string, Stack<LdapConnection>> Idle = new Dictionary<string, Stack<LdapConnection>>();

    private static readonly Dictionary<string, Dictionary<string, string>> Schemas = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Splits "LDAP://server[:port]/DN" into the server and the DN.
    /// </summary>
    internal static string[] ParsePath(string path)
    {
      var match = Regex.Match(path ?? string.Empty, "^LDAP://([^/]+)/?(.*)$", RegexOptions.IgnoreCase);
      if (!match.Success)
      {
        throw new COMException("Invalid LDAP path: " + path, unchecked((int)0x80005000));
      }

      return new[] { match.Groups[1].Value, match.Groups[2].Value };
    }

    /// <summary>
    /// An idle connection to the server, or a new one. Connections are reused and never closed, not even
    /// by their finalizers: closing one aborts its reader thread, which brings Mono down outside the first
    /// AppDomain, and at exit it writes to a stream already gone.
    /// </summary>
    internal static LdapConnection Take(string server)
    {
      lock (Idle)
      {
        Stack<LdapConnection> idle;
        if (Idle.TryGetValue(server, out idle) && idle.Count > 0)
        {
          return idle.Pop();
        }
      }

      var parts = server.Split(':');
      var connection = new LdapConnection();
      GC.SuppressFinalize(connection);
      connection.Connect(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 389);
      GC.SuppressFinalize(typeof(LdapConnection).GetField("conn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connection));
      return connection;
    }

    internal static void Return(string server, LdapConnection connection)
    {
      lock (Idle)
      {
        Stack<LdapConnection> idle;
        if (!Idle.TryGetValue(server, out idle))
        {
          Idle[server] = idle = new Stack<LdapConnection>();
        }

        if (connection.Connected)
        {
          idle.Push(connection);
        }
      }
    }

    /// <summary>
    /// Runs an operation on a connection bound as the user; directory errors become COMExceptions with
    /// the codes ADSI gives them.
    /// </summary>
    internal static T Run<T>(string server, string user, string password, Func<LdapConnection, T> operation)
    {
      LdapConnection connection = null;
      try
      {
        connection = Take(server);
        connection.Bind(3, user ?? string.Empty, password ?? string.Empty);
        return operation(connection);
      }
      catch (LdapException e)
      {
        var code = e.ResultCode == LdapException.NO_SUCH_OBJECT ? 0x80072030 : e.ResultCode == LdapException.INVALID_CREDENTIALS ? 0x8007052E : 0x80004005;
        throw new COMException(e.Message + " " + e.LdapErrorMessage, unchecked((int)code));
      }
      finally
      {
        if (connection != null)
        {
          Return(server, connection);
        }
      }
    }

    /// <summary>
    /// The entry's values by attribute name, typed as ADSI types them.
    /// </summary>
    internal static Dictionary<string, object[]> Values(LdapConnection connection, LdapEntry entry)
    {
      var values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
      foreach (LdapAttribute attribute in entry.getAttributeSet())
      {
        var syntax = Syntax(connection, attribute.getBaseName());
        values[attribute.Name] = attribute.ByteValueArray.Select(v => Convert(Bytes(v), syntax)).ToArray();
      }

      return values;
    }

    internal static LdapAttribute Attribute(string name, IEnumerable<object> values)
    {
      var attribute = new LdapAttribute(name);
      foreach (var value in values)
      {
        var text = value is bool ? ((bool)value ? "TRUE" : "FALSE") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
        var bytes = value as byte[] ?? Encoding.UTF8.GetBytes(text);
        var signed = new sbyte[bytes.Length];
        Buffer.BlockCopy(bytes, 0, signed, 0, bytes.Length);
        attribute.addValue(signed);
      }

      return attribute;
    }

    internal static byte[] Bytes(sbyte[] value)
    {
      var bytes = new byte[value.Length];
      Buffer.BlockCopy(value, 0, bytes, 0, value.Length);
      return bytes;
    }

    private static object Convert(byte[] value, string syntax)
    {
      var text = Encoding.UTF8.GetString(value);
      switch (syntax)
      {
        case "1.3.6.1.4.1.1466.115.121.1.27":
          return int.Parse(text, CultureInfo.InvariantCulture);
        case "1.2.840.113556.1.4.906":
          return long.Parse(text, CultureInfo.InvariantCulture);
        case "1.3.6.1.4.1.1466.115.121.1.7":
          return text == "TRUE";
        case "1.3.6.1.4.1.1466.115.121.1.24":
          return DateTime.ParseExact(text.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        case "1.3.6.1.4.1.1466.115.121.1.53":
          return DateTime.ParseExact(text.Substring(0, 12), "yyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        case "1.3.6.1.4.1.1466.115.121.1.40":
          return value;
        default:
          return text;
      }
    }

    /// <summary>
    /// The attribute's syntax from the subschema entry's attributeTypes, read once for each server.
    /// </summary>
    private static string Syntax(LdapConnection connection, string name)
    {
      Dictionary<string, string> schema;
      lock (Schemas)
      {
        var key = connection.Host + ":" + connection.Port;
        if (!Schemas.TryGetValue(key, out schema))
        {
          schema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
          var subschema = connection.Read(string.Empty, new[] { "subschemaSubentry" }).getAttribute("subschemaSubentry");
          var types = connection.Read(Encoding.UTF8.GetString(Bytes(subschema.ByteValue)), new[] { "attributeTypes" });
          foreach (var type in types.getAttribute("attributeTypes").ByteValueArray)
          {
            var match = Regex.Match(Encoding.UTF8.GetString(Bytes(type)), "NAME '([^']+)'.* SYNTAX '([^']+)'");
            schema[match.Groups[1].Value] = match.Groups[2].Value;
          }

          Schemas[key] = schema;
        }
      }

      string syntax;
      return schema.TryGetValue(name, out syntax) ? syntax : null;
    }
  }
}
