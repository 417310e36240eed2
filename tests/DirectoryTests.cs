namespace LightLDAP.Tests
{
  using System;
  using System.DirectoryServices;
  using System.Linq;
  using System.Security.Principal;
  using LightLDAP.ActiveDirectory;
  using LightLDAP.Helpers;
  using LightLDAP.Utility;
  using Xunit;

  /// <summary>
  /// The project's directory code (DefaultSearcher, the entry adapter, DirectoryUtil, DataHelper,
  /// ConnectionPool) against the started directory.
  /// </summary>
  public class DirectoryTests
  {
    private readonly IDirectoryEntry root = new ActiveDirectory.DirectoryEntry(Directory.Root());

    [Fact]
    public void FoundUserHasTypedValues()
    {
      var alice = new DefaultSearcher().FindOne(this.root, "(sAMAccountName=alice)", "objectSid", "userAccountControl", "whenCreated", "pwdLastSet");
      Assert.StartsWith("S-1-5-21-", new SecurityIdentifier((byte[])alice.GetPropertyValue("objectSid"), 0).Value);
      Assert.Equal(512, alice.GetInt("userAccountControl"));
      Assert.InRange(alice.GetDateTime("whenCreated"), new DateTime(2020, 1, 1), DateTime.UtcNow);
      Assert.InRange(alice.GetDateTimeLong("pwdLastSet"), alice.GetDateTime("whenCreated").AddMinutes(-1), DateTime.UtcNow);
    }

    [Fact]
    public void FindAllSortsAndTheCustomFilterNarrows()
    {
      var searcher = new DefaultSearcher { SearchRoot = this.root, Filter = "(|(sAMAccountName=alice)(sAMAccountName=bob)(sAMAccountName=erikson))" };
      searcher.Sort = new SortOption("sAMAccountName", SortDirection.Descending);
      Assert.Equal(new[] { "erikson", "bob", "alice" }, searcher.FindAll().Select(r => r.GetString("sAMAccountName")));

      searcher.FilterProvider = new FilterProvider("memberOf=CN=Staff,CN=Users,DC=corp,DC=test");
      Assert.Equal(new[] { "erikson", "alice" }, searcher.FindAll().Select(r => r.GetString("sAMAccountName")));
    }

    [Fact]
    public void LargeAttributeRangeAndGroupNames()
    {
      var searcher = new DefaultSearcher();
      Assert.Equal(new object[] { "CN=Staff,CN=Users,DC=corp,DC=test" }, searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=alice)", "memberOf"));
      Assert.Empty(searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=bob)", "memberOf"));
      Assert.Null(searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=nobody)", "memberOf"));
      Assert.Equal("Staff", searcher.GetSAMAccountNameByDN(this.root, "CN=Staff,CN=Users,DC=corp,DC=test"));
      Assert.Null(searcher.GetSAMAccountNameByDN(this.root, "CN=alice,CN=Users,DC=corp,DC=test"));
    }

    [Fact]
    public void EntryRefreshesTokenGroupsAndCommitsChanges()
    {
      var entry = new DefaultSearcher().FindOneEntry(this.root, "(sAMAccountName=alice)");
      entry.RefreshCache(new[] { "tokenGroups" });
      var groups = entry.Properties["tokenGroups"].Cast<byte[]>().Select(g => new SecurityIdentifier(g, 0).Value).ToArray();
      Assert.Contains(groups, g => g.EndsWith("-513"));

      var description = Guid.NewGuid().ToString();
      entry.Properties["description"].Value = description;
      entry.CommitChanges();
      Assert.Equal(description, new DefaultSearcher().FindOne(this.root, "(sAMAccountName=alice)", "description").GetString("description"));
    }

    [Fact]
    public void ConnectionPoolBindsWithTheRightPasswordOnly()
    {
      var server = LDAPPathUtil.GetServer(Directory.Path);
      ConnectionPool.GetConnection(server, "Administrator@corp.test", "Adm1n!Pass").Bind();
      var wrong = ConnectionPool.GetConnection(server, "Administrator@corp.test", "wrong");
      Assert.Equal(49, Assert.Throws<System.DirectoryServices.Protocols.LdapException>(() => wrong.Bind()).ErrorCode);
    }
  }
}
