// Part of the stand-in for System.DirectoryServices (see README): the object at an LDAP path, bound
// with the given user and password; its properties are read on first use or by RefreshCache and
// written back by CommitChanges.
namespace System.DirectoryServices
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;
  using Novell.Directory.Ldap;

  [Flags]
  public enum AuthenticationTypes
  {
    None = 0,
    Secure = 1,
    Signing = 64,
    Sealing = 128
  }

  public class DirectoryEntry : IDisposable
  {
    private PropertyCollection properties;

    public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType)
    {
      this.Path = path;
      this.Username = username;
      this.Password = password;
      // The authentication type is kept and passed on by Open, but Run binds with a plain simple
      // bind of user and password, so Secure, Signing and Sealing have no effect in this stub,
      // unlike the framework.
      this.AuthenticationType = authenticationType;
      var parts = Ldap.ParsePath(path);
      this.Server = parts[0];
      this.DistinguishedName = parts[1];
    }

    public string Path { get; private set; }

    public DirectoryEntry Parent
    {
      get
      {
        var parent = Regex.Match(this.DistinguishedName, @"(?<!\\),(.+)$").Groups[1].Value;
        return this.Open(parent);
      }
    }

    public DirectoryEntries Children
    {
      get { return new DirectoryEntries(this); }
    }

    /// <summary>
    /// Binds and reads the object, so a wrong path or credential throws here.
    /// </summary>
    public object NativeObject
    {
      get
      {
        this.Run(c => c.Read(this.DistinguishedName, new[] { "1.1" }));
        // Gives back this entry itself, not the ADSI COM object that the framework's NativeObject
        // returns.
        return this;
      }
    }

    public PropertyCollection Properties
    {
      get
      {
        if (this.properties == null)
        {
          this.RefreshCache(null);
        }

        return this.properties;
      }
    }

    internal string Username { get; private set; }

    internal string Password { get; private set; }

    internal AuthenticationTypes AuthenticationType { get; private set; }

    internal string Server { get; private set; }

    internal string DistinguishedName { get; private set; }

    /// <summary>
    /// Loads the named properties, or all of them for null; a name the object lacks reads as empty.
    /// </summary>
    public void RefreshCache(string[] propertyNames)
    {
      var values = this.Run(c => Ldap.Values(c, c.Read(this.DistinguishedName, propertyNames)));
      this.properties = this.properties ?? new PropertyCollection();
      foreach (var name in propertyNames ?? values.Keys.ToArray())
      {
        object[] value;
        this.properties[name].Load(values.TryGetValue(name, out value) ? value : new object[0]);
      }
    }

    public void CommitChanges()
    {
      var changes = this.Properties.Changed().Select(p => new LdapModification(LdapModification.REPLACE, Ldap.Attribute(p.Key, p.Value.Cast<object>()))).ToArray();
      if (changes.Length > 0)
      {
        this.Run(c => { c.Modify(this.DistinguishedName, changes); return true; });
        this.properties = null;
      }
    }

    /// <summary>
    /// Empty in this stub, since every operation takes a pooled connection and hands it back; the
    /// framework's Dispose releases the bound ADSI object.
    /// </summary>
    public void Dispose()
    {
    }

    internal DirectoryEntry Open(string distinguishedName)
    {
      return new DirectoryEntry("LDAP://" + this.Server + "/" + distinguishedName, this.Username, this.Password, this.AuthenticationType);
    }

    internal T Run<T>(Func<LdapConnection, T> operation)
    {
      return Ldap.Run(this.Server, this.Username, this.Password, operation);
    }
  }

  public class DirectoryEntries
  {
    private readonly DirectoryEntry parent;

    internal DirectoryEntries(DirectoryEntry parent)
    {
      this.parent = parent;
    }

    public void Remove(DirectoryEntry entry)
    {
      this.parent.Run(c => { c.Delete(entry.DistinguishedName); return true; });
    }
  }

  public class PropertyCollection
  {
    private readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

    public PropertyValueCollection this[string propertyName]
    {
      get
      {
        PropertyValueCollection value;
        if (!this.values.TryGetValue(propertyName, out value))
        {
          this.values[propertyName] = value = new PropertyValueCollection();
        }

        return value;
      }
    }

    public bool Contains(string propertyName)
    {
      return this.values.ContainsKey(propertyName) && this.values[propertyName].Count > 0;
    }

    internal IEnumerable<KeyValuePair<string, PropertyValueCollection>> Changed()
    {
      return this.values.Where(v => v.Value.IsChanged);
    }
  }

  public class PropertyValueCollection : IEnumerable
  {
    private readonly List<object> values = new List<object>();

    public int Count
    {
      get { return this.values.Count; }
    }

    public object Value
    {
      get { return this.values.Count == 0 ? null : this.values.Count == 1 ? this.values[0] : this.values.ToArray(); }

      set
      {
        this.Clear();
        if (value != null)
        {
          // An array is stored as one single value here, whereas the framework's setter spreads an
          // array into separate values.
          this.values.Add(value);
        }
      }
    }

    internal bool IsChanged { get; private set; }

    public void Clear()
    {
      this.values.Clear();
      this.IsChanged = true;
    }

    public IEnumerator GetEnumerator()
    {
      return this.values.GetEnumerator();
    }

    internal void Load(object[] values)
    {
      this.values.Clear();
      this.values.AddRange(values);
      this.IsChanged = false;
    }
  }
}
