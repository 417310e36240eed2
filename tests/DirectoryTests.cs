/*
 * Runs DefaultSearcher against the seeded directory, with a wrapped root entry as the search base.
 * One test checks that FindAll keeps the requested sort order and that a FilterProvider narrows
 * the same filter. The other test checks memberOf reads through FindLargeAttributeRange and the
 * lookup of a DN's sAMAccountName.
 */
namespace LightLDAP.Tests
{
  using System.DirectoryServices;
  using System.Linq;
  using LightLDAP.ActiveDirectory;
  using LightLDAP.Helpers;
  using Xunit;

  /// <summary>
  /// The project's directory code (DefaultSearcher, DirectoryUtil, DataHelper) against the started
  /// directory.
  /// </summary>
  public class DirectoryTests
  {
    private readonly IDirectoryEntry root = new ActiveDirectory.DirectoryEntry(Directory.Root());

    [Fact]
    public void FindAllSortsAndTheCustomFilterNarrows()
    {
      var searcher = new DefaultSearcher { SearchRoot = this.root, Filter = "(|(sAMAccountName=alice)(sAMAccountName=bob)(sAMAccountName=erikson))" };
      searcher.Sort = new SortOption("sAMAccountName", SortDirection.Descending);
      Assert.Equal(new[] { "erikson", "bob", "alice" }, searcher.FindAll().Select(r => r.GetString("sAMAccountName")));

      searcher.FilterProvider = new FilterProvider("memberOf=CN=Staff,CN=Users,DC=corp,DC=test");
      // The FilterProvider adds a Staff membership term, so bob, who has no memberOf value, drops
      // out and the descending order of the rest holds.
      Assert.Equal(new[] { "erikson", "alice" }, searcher.FindAll().Select(r => r.GetString("sAMAccountName")));
    }

    [Fact]
    public void LargeAttributeRangeAndGroupNames()
    {
      var searcher = new DefaultSearcher();
      Assert.Equal(new object[] { "CN=Staff,CN=Users,DC=corp,DC=test" }, searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=alice)", "memberOf"));
      // An empty result means the entry matched but has no value, and null means no entry matched
      // the filter.
      Assert.Empty(searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=bob)", "memberOf"));
      Assert.Null(searcher.FindLargeAttributeRange(this.root, "(sAMAccountName=nobody)", "memberOf"));
      Assert.Equal("Staff", searcher.GetSAMAccountNameByDN(this.root, "CN=Staff,CN=Users,DC=corp,DC=test"));
      // A user's DN gives null here, while a group's DN gives its sAMAccountName.
      Assert.Null(searcher.GetSAMAccountNameByDN(this.root, "CN=alice,CN=Users,DC=corp,DC=test"));
    }
  }
}
