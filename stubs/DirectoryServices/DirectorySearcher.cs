// Part of the stand-in for System.DirectoryServices (see README): searches under an entry with
// scope, filter, attributes, sort and time limits; results carry their values typed as ADSI types them.
namespace System.DirectoryServices
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Security.Permissions;
  using Novell.Directory.Ldap;
  using Novell.Directory.Ldap.Controls;

  public enum SearchScope
  {
    Base,
    OneLevel,
    Subtree
  }

  public enum SortDirection
  {
    Ascending,
    Descending
  }

  public class SortOption
  {
    public SortOption(string propertyName, SortDirection direction)
    {
      this.PropertyName = propertyName;
      this.Direction = direction;
    }

    public string PropertyName { get; private set; }

    public SortDirection Direction { get; private set; }
  }

  public class DirectorySearcher : IDisposable
  {
    public DirectorySearcher()
    {
      this.Filter = "(objectClass=*)";
      this.PropertiesToLoad = new StringCollection();
      this.SearchScope = SearchScope.Subtree;
    }

    public DirectorySearcher(DirectoryEntry searchRoot, string filter) : this()
    {
      this.SearchRoot = searchRoot;
      this.Filter = filter;
    }

    public DirectoryEntry SearchRoot { get; set; }

    public string Filter { get; set; }

    public StringCollection PropertiesToLoad { get; private set; }

    public SearchScope SearchScope { get; set; }

    public SortOption Sort { get; set; }

    /// <summary>
    /// Taken and not used: the server returns up to its own size limit in one reply.
    /// </summary>
    public int PageSize { get; set; }

    public TimeSpan ClientTimeout { get; set; }

    public TimeSpan ServerTimeLimit { get; set; }

    /// <summary>
    /// Taken and not used, as PageSize.
    /// </summary>
    public TimeSpan ServerPageTimeLimit { get; set; }

    public SearchResult FindOne()
    {
      return this.FindAll().Cast<SearchResult>().FirstOrDefault();
    }

    public SearchResultCollection FindAll()
    {
      // A null SearchRoot makes root.Run throw a NullReferenceException in this stub; the
      // framework's searcher falls back to the domain's default naming context.
      var root = this.SearchRoot;
      var attributes = this.PropertiesToLoad.Cast<string>().Where(a => a != null).ToArray();
      var constraints = new LdapSearchConstraints { BatchSize = 0, TimeLimit = (int)Math.Max(0, this.ClientTimeout.TotalMilliseconds), ServerTimeLimit = (int)Math.Max(0, this.ServerTimeLimit.TotalSeconds) };
      if (this.Sort != null)
      {
        constraints.setControls(new LdapSortControl(new LdapSortKey(this.Sort.PropertyName, this.Sort.Direction == SortDirection.Descending), true));
      }

      return root.Run(c =>
      {
        var results = new SearchResultCollection();
        var found = c.Search(root.DistinguishedName, (int)this.SearchScope, this.Filter, attributes.Length == 0 ? null : attributes, false, constraints);
        while (found.hasMore())
        {
          // A referral is dropped without being chased; the framework's searcher follows external
          // referrals by default.
          try
          {
            var entry = found.next();
            results.Add(new SearchResult(root.Open(entry.DN), Ldap.Values(c, entry)));
          }
          catch (LdapReferralException)
          {
          }
        }

        return results;
      });
    }

    public void Dispose()
    {
    }
  }

  public class SearchResult
  {
    private readonly DirectoryEntry entry;

    internal SearchResult(DirectoryEntry entry, Dictionary<string, object[]> values)
    {
      this.entry = entry;
      values["adspath"] = new object[] { entry.Path };
      this.Properties = new ResultPropertyCollection(values);
    }

    public string Path
    {
      get { return this.entry.Path; }
    }

    public ResultPropertyCollection Properties { get; private set; }

    public DirectoryEntry GetDirectoryEntry()
    {
      return this.entry.Open(this.entry.DistinguishedName);
    }
  }

  public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
  {
    public void Dispose()
    {
    }

    internal void Add(SearchResult result)
    {
      this.InnerList.Add(result);
    }
  }

  /// <summary>
  /// A name the result lacks reads as an empty value collection.
  /// </summary>
  public class ResultPropertyCollection
  {
    private readonly Dictionary<string, object[]> values;

    internal ResultPropertyCollection(Dictionary<string, object[]> values)
    {
      this.values = values;
    }

    public ResultPropertyValueCollection this[string name]
    {
      get
      {
        object[] value;
        return new ResultPropertyValueCollection(this.values.TryGetValue(name, out value) ? value : new object[0]);
      }
    }

    public bool Contains(string propertyName)
    {
      return this.values.ContainsKey(propertyName);
    }
  }

  public class ResultPropertyValueCollection : ReadOnlyCollectionBase
  {
    internal ResultPropertyValueCollection(object[] values)
    {
      this.InnerList.AddRange(values);
    }

    public object this[int index]
    {
      get { return this.InnerList[index]; }
    }
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Assembly, AllowMultiple = true)]
  public sealed class DirectoryServicesPermissionAttribute : CodeAccessSecurityAttribute
  {
    public DirectoryServicesPermissionAttribute(SecurityAction action) : base(action)
    {
    }

    public override System.Security.IPermission CreatePermission()
    {
      // Gives an unrestricted SecurityPermission where the framework gives a
      // DirectoryServicesPermission, so this attribute demands nothing specific to directory
      // access.
      return new System.Security.Permissions.SecurityPermission(PermissionState.Unrestricted);
    }
  }
}
