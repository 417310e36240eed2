// Stand-in for System.DirectoryServices.Protocols (see README): an LDAP connection with simple binds
// and the asynchronous search with partial results and request controls, over Novell.Directory.Ldap.
// Windows-only session options are taken and not used.
namespace System.DirectoryServices.Protocols
{
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Text;
  using System.Threading;
  using Novell.Directory.Ldap;

  public enum AuthType
  {
    Anonymous,
    Basic,
    Negotiate
  }

  public enum ReferralChasingOptions
  {
    None
  }

  public enum SearchScope
  {
    Base,
    OneLevel,
    Subtree
  }

  public enum PartialResultProcessing
  {
    NoPartialResultSupport,
    ReturnPartialResults,
    ReturnPartialResultsAndNotifyCallback
  }

  public class LdapDirectoryIdentifier
  {
    public LdapDirectoryIdentifier(string server)
    {
      this.Server = server;
    }

    internal string Server { get; private set; }
  }

  public class LdapSessionOptions
  {
    public int ProtocolVersion { get; set; }

    public ReferralChasingOptions ReferralChasing { get; set; }

    public bool Sealing { get; set; }

    public bool Signing { get; set; }
  }

  public class LdapException : Exception
  {
    public LdapException(int errorCode, string message) : base(message)
    {
      this.ErrorCode = errorCode;
    }

    public int ErrorCode { get; private set; }
  }

  public class DirectoryControl
  {
    public DirectoryControl(string type, byte[] value, bool isCritical, bool serverSide)
    {
      // The value and serverSide arguments are dropped, so BeginSendRequest sends every control
      // with a null value; the framework's DirectoryControl keeps its value and sends it.
      this.Type = type;
      this.IsCritical = isCritical;
    }

    public string Type { get; private set; }

    public bool IsCritical { get; private set; }
  }

  public class DirectoryNotificationControl : DirectoryControl
  {
    public DirectoryNotificationControl() : base("1.2.840.113556.1.4.528", null, true, true)
    {
    }
  }

  public class ShowDeletedControl : DirectoryControl
  {
    public ShowDeletedControl() : base("1.2.840.113556.1.4.417", null, true, true)
    {
    }
  }

  public class SearchRequest
  {
    public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
    {
      this.DistinguishedName = distinguishedName;
      this.Filter = ldapFilter;
      this.Scope = searchScope;
      this.Attributes = attributeList;
      this.Controls = new List<DirectoryControl>();
    }

    public string DistinguishedName { get; private set; }

    public string Filter { get; private set; }

    public SearchScope Scope { get; private set; }

    public string[] Attributes { get; private set; }

    public List<DirectoryControl> Controls { get; private set; }
  }

  public class LdapConnection : IDisposable
  {
    private Novell.Directory.Ldap.LdapConnection connection;

    private readonly string server;

    private readonly NetworkCredential credential;

    public LdapConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential, AuthType authType)
    {
      this.server = identifier.Server;
      this.credential = credential;
      // authType is ignored: every Bind is a simple bind with the name and password, where the
      // framework's Negotiate does a Windows-integrated bind.
      this.SessionOptions = new LdapSessionOptions();
    }

    public LdapSessionOptions SessionOptions { get; private set; }

    public void Bind()
    {
      this.Bind(this.credential);
    }

    public void Bind(NetworkCredential newCredential)
    {
      var user = string.IsNullOrEmpty(newCredential.Domain) ? newCredential.UserName : newCredential.Domain + "\\" + newCredential.UserName;
      try
      {
        this.connection = this.connection ?? Ldap.Take(this.server);
        this.connection.Bind(3, user, newCredential.Password);
      }
      catch (Novell.Directory.Ldap.LdapException e)
      {
        throw new LdapException(e.ResultCode, e.Message + " " + e.LdapErrorMessage);
      }
    }

    /// <summary>
    /// Sends the search and gathers its entries on a background thread, calling back as each arrives.
    /// </summary>
    public IAsyncResult BeginSendRequest(SearchRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state)
    {
      // requestTimeout and partialMode are ignored here: entries are always gathered as partial
      // results, with no time limit on the search.
      var constraints = new LdapSearchConstraints { BatchSize = 1 };
      constraints.setControls(request.Controls.Select(c => new LdapControl(c.Type, c.IsCritical, null)).ToArray());
      var result = new SearchAsyncResult(state, this.connection.Search(request.DistinguishedName, (int)request.Scope, request.Filter, request.Attributes, false, (LdapSearchQueue)null, constraints));
      new Thread(() =>
      {
        try
        {
          LdapSearchResult message;
          while ((message = result.Queue.getResponse() as LdapSearchResult) != null)
          {
            lock (result.Entries)
            {
              result.Entries.Add(new SearchResultEntry(message.Entry));
            }

            callback(result);
          }
        }
        catch (Exception)
        {
          // The search ends when it is abandoned or the connection closes.
        }

        result.IsCompleted = true;
      }) { IsBackground = true }.Start();
      return result;
    }

    public PartialResultsCollection GetPartialResults(IAsyncResult asyncResult)
    {
      var entries = ((SearchAsyncResult)asyncResult).Entries;
      lock (entries)
      {
        var partial = new PartialResultsCollection(entries);
        entries.Clear();
        return partial;
      }
    }

    public void Abort(IAsyncResult asyncResult)
    {
      this.connection.Abandon(((SearchAsyncResult)asyncResult).Queue);
    }

    /// <summary>
    /// Hands the connection back to the stand-in's idle connections.
    /// </summary>
    public void Dispose()
    {
      if (this.connection != null)
      {
        Ldap.Return(this.server, this.connection);
        this.connection = null;
      }
    }

    private class SearchAsyncResult : IAsyncResult
    {
      public SearchAsyncResult(object state, LdapSearchQueue queue)
      {
        this.AsyncState = state;
        this.Queue = queue;
        this.Entries = new List<SearchResultEntry>();
      }

      public LdapSearchQueue Queue { get; private set; }

      public List<SearchResultEntry> Entries { get; private set; }

      public object AsyncState { get; private set; }

      public WaitHandle AsyncWaitHandle
      {
        // No wait handle is given, unlike the framework's result, so a caller must poll
        // IsCompleted or rely on the callback.
        get { return null; }
      }

      public bool CompletedSynchronously
      {
        get { return false; }
      }

      public bool IsCompleted { get; set; }
    }
  }

  public class PartialResultsCollection : ReadOnlyCollectionBase
  {
    internal PartialResultsCollection(ICollection entries)
    {
      this.InnerList.AddRange(entries);
    }
  }

  public class SearchResultEntry
  {
    internal SearchResultEntry(LdapEntry entry)
    {
      this.DistinguishedName = entry.DN;
      this.Attributes = new SearchResultAttributeCollection();
      foreach (LdapAttribute attribute in entry.getAttributeSet())
      {
        this.Attributes.Add(new DirectoryAttribute(attribute.Name, attribute.ByteValueArray.Select(Ldap.Bytes).ToArray()));
      }
    }

    public string DistinguishedName { get; private set; }

    public SearchResultAttributeCollection Attributes { get; private set; }
  }

  public class SearchResultAttributeCollection
  {
    private readonly Dictionary<string, DirectoryAttribute> attributes = new Dictionary<string, DirectoryAttribute>(StringComparer.OrdinalIgnoreCase);

    public DirectoryAttribute this[string attributeName]
    {
      get
      {
        DirectoryAttribute attribute;
        return this.attributes.TryGetValue(attributeName, out attribute) ? attribute : null;
      }
    }

    public bool Contains(string attributeName)
    {
      return this.attributes.ContainsKey(attributeName);
    }

    internal void Add(DirectoryAttribute attribute)
    {
      this.attributes[attribute.Name] = attribute;
    }
  }

  /// <summary>
  /// Values as the framework gives them: text as string, other bytes as byte[].
  /// </summary>
  public class DirectoryAttribute
  {
    private static readonly Encoding Utf8 = new UTF8Encoding(false, true);

    private readonly byte[][] values;

    internal DirectoryAttribute(string name, byte[][] values)
    {
      this.Name = name;
      this.values = values;
    }

    public string Name { get; private set; }

    public int Count
    {
      get { return this.values.Length; }
    }

    public object this[int index]
    {
      get
      {
        try
        {
          return Utf8.GetString(this.values[index]);
        }
        catch (ArgumentException)
        {
          return this.values[index];
        }
      }
    }

    public object[] GetValues(Type valuesType)
    {
      // Any type other than byte[] yields strings here; the framework accepts only string and
      // byte[] and throws an ArgumentException for any other type.
      return valuesType == typeof(byte[]) ? this.values : this.values.Select(v => (object)Encoding.UTF8.GetString(v)).ToArray();
    }
  }
}
