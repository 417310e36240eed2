/*
 * Tests role lookups on a role provider built on MembershipResolver against a live directory
 * holding seeded groups and accounts. Each fact works on a resolver that Create has already
 * initialized with administrator credentials. The checks compare answers from the provider methods
 * with answers read straight from its Source, so both paths must agree. GetRolesForUser,
 * IsUserInRole and GetRoleMembers are covered, and so is a failed bind.
 */
namespace LightLDAP.Tests
{
  using System;
  using System.Collections.Specialized;
  using System.Configuration.Provider;
  using System.Linq;
  using System.Runtime.InteropServices;
  using Xunit;

  /// <summary>
  /// MembershipResolver, as a role provider derives from it, against the seeded groups: Staff holds
  /// alice and erikson, and Staff and Managers are members of each other.
  /// </summary>
  public class ResolverTests
  {
    /// <summary>
    /// xUnit makes a new class instance for each fact, so Initialize and the bind run once per
    /// test.
    /// </summary>
    private readonly Resolver resolver = Resolver.Create("Adm1n!Pass");

    [Fact]
    public void GetRolesForUserGivesDirectPrimaryAndIndirectGroups()
    {
      // Managers appears only through nesting, because the user is a direct member of Staff alone.
      Assert.Equal(new[] { "Domain Users", "Managers", "Staff" }, this.resolver.GetRolesForUser("alice"));
      // Source must give the same list as the provider, so the parent-role lookup and the provider
      // cannot drift apart.
      Assert.Equal(new[] { "Domain Users", "Managers", "Staff" }, this.resolver.Source.GetParentsRoles("alice"));
      Assert.Equal(new[] { "Domain Users" }, this.resolver.GetRolesForUser("bob"));
    }

    [Fact]
    public void IsUserInRoleFollowsDirectPrimaryAndNestedMembership()
    {
      Assert.True(this.resolver.IsUserInRole("erikson", "Staff"));
      Assert.True(this.resolver.IsUserInRole("erikson", "Domain Users"));
      // The third argument turns nested lookup on or off; Managers is reachable only through
      // Staff, so the answer flips with it.
      Assert.False(this.resolver.IsUserInRole("erikson", "Managers", false));
      Assert.True(this.resolver.IsUserInRole("erikson", "Managers", true));
      Assert.False(this.resolver.IsUserInRole("bob", "Staff"));
      Assert.False(this.resolver.IsUserInRole("carol", "Managers"));
      // An unknown group gives false here, while GetRoleMembers throws for the same group.
      Assert.False(this.resolver.IsUserInRole("erikson", "NoSuchGroup"));
    }

    [Fact]
    public void GetRoleMembersListsAndNarrowsMembers()
    {
      Assert.Equal(new[] { "alice", "erikson" }, this.resolver.GetRoleMembers("Staff").OrderBy(s => s));
      // The wildcard pattern keeps only the names ending in "son".
      Assert.Equal(new[] { "erikson" }, this.resolver.GetRoleMembers("Staff", "*son"));
      Assert.Equal(new[] { "alice", "erikson" }, this.resolver.Source.GetMembers("Staff").OrderBy(s => s));
      Assert.Throws<ProviderException>(() => this.resolver.GetRoleMembers("NoSuchGroup"));
    }

    [Fact]
    public void InitializeWithAWrongPasswordThrows()
    {
      // The bind happens inside Initialize, so a bad password fails during Create with the COM
      // error.
      Assert.Throws<COMException>(() => Resolver.Create("wrong"));
    }

    private class Resolver : MembershipResolver
    {
      public static Resolver Create(string password)
      {
        var resolver = new Resolver();
        // The provider is named "roles" and reaches the directory through the connection string
        // named "dc".
        resolver.Initialize("roles", new NameValueCollection { { "connectionStringName", "dc" }, { "username", "Administrator@corp.test" }, { "password", password } });
        return resolver;
      }
    }
  }
}
