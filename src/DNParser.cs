using System;
using System.Collections.Generic;

using Sitecore.Diagnostics;

namespace LightLDAP
{
  using System.Linq;

  /// <summary>
  /// Splits a distinguished name into cn, ou and dc parts; a name containing an escaped comma
  /// yields empty lists.
  /// </summary>
  internal class DNParser
  {
    List<string> cn, ou, dc;
    string dnName;

    public DNParser(string dn)
    {
      dnName = dn;
      cn = new List<string>();
      ou = new List<string>();
      dc = new List<string>();

      // "\," - Sitecore security handler has lots of issue work with ',' symbol, so
      // the object with ',' symbol in AD should have 'cn' name, which doesn't allow ',' symbol
      // during the assign, and characted will be escaped with '\' symbol
      // 'dn' string in that case can be as 'cn=abc.domain.com\,123,cn=domain' 
      // further parser can't work with such object correctly, that's why we 
      // ignore this object
      if (dn.Contains(@"\,"))
      {
        return;
      }

      // Plain comma split with no trimming, so "cn=a, ou=b" leaves " ou=b" unmatched.
      string[] parts = dn.Split(',');
      foreach (string s in parts)
      {
        if (s.StartsWith("cn=", StringComparison.InvariantCultureIgnoreCase))
        {
          cn.Add(s.Substring(3));
        }
        else if (s.StartsWith("ou=", StringComparison.InvariantCultureIgnoreCase))
        {
          ou.Add(s.Substring(3));
        }
        else if (s.StartsWith("dc=", StringComparison.InvariantCultureIgnoreCase))
        {
          dc.Add(s.Substring(3));
        }
      }
    }

    public string Name
    {
      get
      {
        // Throws when the name had no cn part or was skipped for an escaped comma.
        return cn[0];
      }
    }

    public string DN
    {
      get
      {
        return dnName;
      }
    }

    public override string ToString()
    {
      return dnName;
    }

    public static DNParser Parse(string path)
    {
      Assert.IsNotNullOrEmpty(path, "The path can't be empty");

      string DN = "";
      if (path.ToLower().IndexOf("cn=") > -1)
      {
        DN = path.Substring(path.ToLower().IndexOf("cn="));
      }
      else if (path.ToLower().IndexOf("ou=") > -1)
      {
        DN = path.Substring(path.ToLower().IndexOf("ou="));
      }
      else if (path.ToLower().IndexOf("dc=") > 0)
      {
        DN = path.Substring(path.ToLower().IndexOf("dc="));
      }
      else
      {
        DN = path;
      }

      return new DNParser(DN);
    }

    /// <summary>
    /// Removes a "DOMAIN\" prefix: "CORP\jdoe" becomes "jdoe".
    /// </summary>
    public static string TrimDomain(string name)
    {
      int indx = name.IndexOf('\\');
      if (indx > -1)
      {
        return name.Substring(indx + 1);
      }
      return name;
    }

    public static string[] TrimDomain(string[] names)
    {
      var result = new string[names.Length];
      for (int i = 0; i < names.Length; i++)
      {
        result[i] = TrimDomain(names[i]);
      }
      return result;
    }
  }
}
