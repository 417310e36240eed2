/*
 * Unit tests for the library's helpers that need no directory: filter building, escaping, DN
 * parsing, the length-counting unique list, scoped switchers, the partial data source cache, type
 * mapping, the SID roles cache and profile property values. Some facts touch shared static state,
 * either the switcher stacks or the ADTypeMapper singleton. Those facts leave that state as they
 * found it, so that other facts do not depend on the order they run in. The Property and Setting
 * helpers at the end build SettingsProperty objects whose CustomProviderData string carries the AD
 * settings.
 */
namespace LightLDAP.Tests
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.Configuration.Provider;
  using System.Linq;
  using System.Security.Principal;
  using LightLDAP.ActiveDirectory;
  using LightLDAP.Caching;
  using LightLDAP.Common;
  using LightLDAP.Data;
  using LightLDAP.DataSource;
  using Xunit;

  public class UnitTests
  {
    [Fact]
    public void FilterProviderAndsOrKeepsTheOperatorOfTheCustomFilter()
    {
      // A bare custom filter gets parentheses and is ANDed with the given filter.
      Assert.Equal("(&(a=1)(objectClass=user))", new FilterProvider("objectClass=user").ApplyTo("(a=1)"));
      Assert.Equal("(&(a=1)(b=2))", new FilterProvider("(b=2)").ApplyTo("(a=1)"));
      // A leading "|" keeps OR as the operator, and the given filter joins the custom terms inside
      // it.
      Assert.Equal("(|(a=1)(b=2)(c=3))", new FilterProvider("|(b=2)(c=3)").ApplyTo("(a=1)"));
      // With no custom filter, the given filter comes back unchanged.
      Assert.Equal("(a=1)", new FilterProvider(null).ApplyTo("(a=1)"));
    }

    [Fact]
    public void EscapeHelperEscapesParenthesesAndTheAsteriskOnRequest()
    {
      // Parentheses and the asterisk become LDAP hex escapes by default.
      Assert.Equal(@"\28a\2ab\29", EscapeHelper.EscapeCharacters("(a*b)"));
      // Passing false leaves the asterisk as a wildcard.
      Assert.Equal(@"\28a*b\29", EscapeHelper.EscapeCharacters("(a*b)", false));
    }

    [Fact]
    public void DNParserSplitsTheNameAndSkipsEscapedCommas()
    {
      var parser = DNParser.Parse("LDAP://server/CN=jdoe,OU=Sales,DC=corp,DC=test");
      Assert.Equal("jdoe", parser.Name);
      Assert.Equal("CN=jdoe,OU=Sales,DC=corp,DC=test", parser.ToString());
      Assert.Equal("OU=Sales,DC=corp", DNParser.Parse("LDAP://server/OU=Sales,DC=corp").DN);
      Assert.Throws<ArgumentOutOfRangeException>(() => new DNParser(@"CN=a\,b,DC=corp").Name);
      // TrimDomain strips a "DOMAIN\" prefix and passes plain names through.
      Assert.Equal(new[] { "jdoe", "ann" }, DNParser.TrimDomain(new[] { @"CORP\jdoe", "ann" }));
    }

    [Fact]
    public void UniqueListRejectsDuplicatesAndNullsAndCountsItsLength()
    {
      var list = new UniqueList(new[] { "ab", "cde" });
      var changes = 0;
      list.DataLengthChanged += c => changes++;
      // "ab" is already present, so nothing is added and no event fires.
      list.Add("ab");
      // Only one "fg" gets in, so the length goes from 5 to 7 and the event fires once.
      list.AddRange(new[] { "cde", "fg", "fg" });
      Assert.Equal(new[] { "ab", "cde", "fg" }, list);
      Assert.Equal(7, list.GetDataLength());
      // Removing "ab" and "cde" takes off 5 characters, leaving 2, and fires the second event.
      list.RemoveRange(0, 2);
      // Removing a missing item returns false and fires no event, so the count stays at 2.
      Assert.False(list.Remove("zz"));
      Assert.Equal(2, list.GetDataLength());
      Assert.Equal(2, changes);
      Assert.Throws<ArgumentException>(() => list.Add(string.Empty));
      Assert.Throws<ArgumentNullException>(() => list.Add(null));
      // An empty item in the constructor input fails with a different exception type than Add.
      Assert.Throws<InvalidOperationException>(() => new UniqueList(new[] { "a", string.Empty }));
    }

    [Fact]
    public void SwitchersNestPerTypeAndPopOncePerScope()
    {
      Assert.Null(Switcher<SizeLimitHolder, SizeLimitHolder>.CurrentValue);
      using (new SizeLimitSwitcher(5))
      {
        // The inner switcher is not in a using block, so the test can dispose it twice by hand.
        var inner = new SizeLimitSwitcher(2);
        Assert.Equal(2, Switcher<SizeLimitHolder, SizeLimitHolder>.CurrentValue.SizeLimit);
        // Each holder type has its own stack, so a size-limit scope does not touch the escape-bit
        // stack.
        Assert.Null(Switcher<EscapeBitHolder, EscapeBitHolder>.CurrentValue);
        inner.Dispose();
        // The second Dispose must not pop the outer scope, so 5 is still current afterwards.
        inner.Dispose();
        Assert.Equal(5, Switcher<SizeLimitHolder, SizeLimitHolder>.CurrentValue.SizeLimit);
      }

      Assert.Null(Switcher<SizeLimitHolder, SizeLimitHolder>.CurrentValue);
      // Exit on an empty stack throws.
      Assert.Throws<InvalidOperationException>(() => Switcher<SizeLimitHolder, SizeLimitHolder>.Exit());
    }

    [Fact]
    public void PartialDataSourceKeepsUsersAndParentRolesUntilTheUserIsRemoved()
    {
      var source = new PartialDataSource("LDAP://unit/DC=corp,DC=test", "unit", null, "sAMAccountName", false);
      var created = new DateTime(2020, 1, 2);
      source.UpdateUser("jdoe", new SitecoreADMembershipUser("ad", "jdoe", null, "j@corp.test", null, "c", true, false, created, created, created, created, created, false));
      // Null means the roles are not cached yet, which is different from false.
      Assert.Null(source.IsInRole("jdoe", "Staff"));
      source.SetParentsRoles("jdoe", new[] { "Staff" });

      var user = (SitecoreADMembershipUser)source.GetUser("jdoe");
      Assert.Equal("j@corp.test", user.Email);
      Assert.Equal(created, user.CreationDate);
      // A stored user must not come back with its email marked as modified.
      Assert.False(user.emailModified);
      Assert.True(source.IsInRole("jdoe", "Staff"));
      // Role names are compared case-sensitively.
      Assert.False(source.IsInRole("jdoe", "staff"));

      source.RemoveUser("jdoe");
      Assert.Null(source.GetUser("jdoe"));
      // RemoveUser also drops the cached roles, so the answer goes back to unknown.
      Assert.Null(source.IsInRole("jdoe", "Staff"));
    }

    [Fact]
    public void UserDefinitionSizeCountsStringsAndFixedSizes()
    {
      var user = new UserDefinition("ad", "jdoe", null, null, null, null, true, false, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now);
      // The expected total covers two short strings, four nulls, two flags and five dates.
      Assert.Equal(84, user.GetDataLength());
    }

    [Fact]
    public void ADTypeMapperKeepsTheFirstMapping()
    {
      var mapper = ADTypeMapper.Mapper;
      mapper.AddMapping(typeof(UnitTests), "integer");
      // A second mapping for the same type is ignored, so "integer" stays.
      mapper.AddMapping(typeof(UnitTests), "boolean");
      Assert.Equal("integer", mapper[typeof(UnitTests)]);
      // The mapper is a shared singleton, so the test removes its mapping again; afterwards the
      // indexer throws.
      mapper.RemoveMapping(typeof(UnitTests));
      Assert.Throws<KeyNotFoundException>(() => mapper[typeof(UnitTests)]);
    }

    [Fact]
    public void RolesCacheMapsSidsToRoleNames()
    {
      var cache = new RolesCache("roles", 100);
      var sid = new SecurityIdentifier("S-1-5-21-1-2-3-1106");
      cache.SetObject(sid, "Staff");
      // A separate SecurityIdentifier with the same value finds the entry, so lookup is by SID
      // value, not by reference.
      Assert.Equal("Staff", cache.GetObject(new SecurityIdentifier("S-1-5-21-1-2-3-1106")));
      Assert.True(cache.Contains(sid));
      cache.Remove(sid);
      Assert.False(cache.Contains(sid));
    }

    [Fact]
    public void ADSettingsPropertyReadsTypeAndNameFromProviderData()
    {
      // With only "ad", the type defaults to "unicode string" and the AD name to the property
      // name.
      Assert.Equal(new[] { "unicode string", "title" }, Property("title", "ad").Split('|'));
      Assert.Equal(new[] { "integer", "employeeID" }, Property("number", "ad|integer|employeeID").Split('|'));
      // Data that does not start with "ad" gives an empty type and name.
      Assert.Equal("|", Property("other", "sql|integer|x"));
      // The "ad" prefix is matched case-sensitively.
      Assert.False(ADSettingsProperty.IsADProperty(Setting("other", "AD|integer")));
    }

    [Fact]
    public void ValueFactoryGivesTheValueClassOfEachTypeWithItsParametersAndSize()
    {
      var factory = new SettingsPropertyValueFactory();
      var flag = factory.GetSettingsPropertyValue(new ADSettingsProperty(Setting("flag", "ad|boolean")));
      flag.PropertyValue = true;
      // A boolean true is kept as "1" in the underlying value but goes out as true in the
      // parameter array.
      Assert.Equal("1", ((SettingsPropertyValue)flag).PropertyValue);
      Assert.Equal(new object[] { true }, flag.ToParamArray());

      var number = factory.GetSettingsPropertyValue(new ADSettingsProperty(Setting("n", "ad|integer")));
      number.PropertyValue = "42";
      Assert.Equal(new object[] { 42 }, number.ToParamArray());
      number.PropertyValue = string.Empty;
      // An empty integer value goes out as 0.
      Assert.Equal(new object[] { 0 }, number.ToParamArray());

      var large = factory.GetSettingsPropertyValue(new ADSettingsProperty(Setting("l", "ad|large integer")));
      large.PropertyValue = "5000000000";
      Assert.Equal(new object[] { 5000000000L }, large.ToParamArray());

      var text = factory.GetSettingsPropertyValue(new ADSettingsProperty(Setting("t", "ad")));
      text.PropertyValue = "abc";
      Assert.Equal(new object[] { "abc" }, text.ToParamArray());

      // An integer property reports a size of 4.
      Assert.Equal(4, new ADSettingsProperty(Setting("n", "ad|integer")).Size);
      // AD type names are case-sensitive, so "Integer" is unknown and throws.
      Assert.Throws<ProviderException>(() => factory.GetSettingsPropertyValue(new ADSettingsProperty(Setting("x", "ad|Integer"))));
    }

    private static string Property(string name, string data)
    {
      var property = new ADSettingsProperty(Setting(name, data));
      // Joining type and name with a pipe lets one assertion check both.
      return property.ADType + "|" + property.ADName;
    }

    private static SettingsProperty Setting(string name, string data)
    {
      var property = new SettingsProperty(name);
      // ADSettingsProperty reads its type and name from this attribute.
      property.Attributes["CustomProviderData"] = data;
      return property;
    }
  }
}
