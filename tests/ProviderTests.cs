/*
 * Exercises SitecoreADMembershipProvider, as Directory.Provider initializes it, against the seeded
 * directory, with one membership operation per test. Most tests use the shared "ad" instance and
 * the seeded users alice, bob and carol. Tests that change data create their own randomly named
 * users through Directory.NewUser, so they do not disturb one another. SetMail changes an entry's
 * mail directly in the directory, bypassing the provider, so tests can watch how the provider's
 * cache reacts.
 */
namespace LightLDAP.Tests
{
  using System;
  using System.Configuration.Provider;
  using System.Linq;
  using System.Web.Security;
  using Xunit;

  /// <summary>
  /// The outer provider, initialized as the host does it, against the started directory.
  /// </summary>
  public class ProviderTests
  {
    /// <summary>
    /// Cached by Directory.Provider, so its settings and cache carry over from test to test.
    /// </summary>
    private readonly SitecoreADMembershipProvider provider = Directory.Provider();

    [Fact]
    public void WithoutItsConnectionStringTheProviderAnswersEmpty()
    {
      var broken = new SitecoreADMembershipProvider();
      var config = Directory.Config("Administrator@corp.test");
      config["connectionStringName"] = "missing";
      // Initialize must not throw for a missing connection string; the provider then answers each
      // call with empty or failing results, and the last assert shows that the shared instance
      // still works.
      broken.Initialize("broken", config);

      int total;
      MembershipCreateStatus status;
      Assert.False(broken.ValidateUser("alice@corp.test", Directory.Password));
      Assert.Null(broken.GetUser("alice@corp.test", false));
      Assert.Empty(broken.GetAllUsers(0, 10, out total));
      Assert.Null(broken.CreateUser("x@corp.test", Directory.Password, null, null, null, true, null, out status));
      Assert.Equal(MembershipCreateStatus.ProviderError, status);
      Assert.True(this.provider.ValidateUser("alice@corp.test", Directory.Password));
    }

    [Fact]
    public void ValidateUserNeedsTheRightPasswordAndAnEnabledAccount()
    {
      Assert.False(this.provider.ValidateUser(Directory.NewUser().UserName, "wrong"));
      // carol's account is disabled in the seeded data, so even the right password fails.
      Assert.False(this.provider.ValidateUser("carol@corp.test", Directory.Password));
      Assert.False(this.provider.ValidateUser("nobody@corp.test", Directory.Password));
    }

    [Fact]
    public void GetUserReadsTheEntryByNameAndBySid()
    {
      var carol = this.provider.GetUser("carol@corp.test", false);
      Assert.False(carol.IsApproved);
      Assert.False(carol.IsLockedOut);
      Assert.Equal("carol@corp.test", carol.Email);
      var created = (DateTime)Directory.Entry("CN=carol,CN=Users,DC=corp,DC=test").Properties["whenCreated"].Value;
      Assert.Equal(created.ToLocalTime(), carol.CreationDate);
      // pwdLastSet is set by the directory around creation, so only a range is checked, with a
      // minute of slack before whenCreated.
      Assert.InRange(carol.LastPasswordChangedDate, created.AddMinutes(-1), DateTime.UtcNow);
      // ProviderUserKey is the SID, so this checks that a lookup by SID finds the same user.
      Assert.Equal("carol@corp.test", this.provider.GetUser(carol.ProviderUserKey, false).UserName);

      int total;
      var found = this.provider.FindUsersByName("carol@corp.test", 0, 1, out total).Cast<MembershipUser>().Single();
      // A user built from a search result must carry the same flags and dates as one from GetUser.
      Assert.Equal(new object[] { false, false, carol.CreationDate, carol.LastPasswordChangedDate }, new object[] { found.IsApproved, found.IsLockedOut, found.CreationDate, found.LastPasswordChangedDate });
    }

    [Fact]
    public void CreateUserRunsThePipelineAndRefusesADuplicate()
    {
      var user = Directory.NewUser("new@corp.test");
      Assert.True(this.provider.ValidateUser(user.UserName, Directory.Password));
      Assert.IsType<SitecoreADMembershipUser>(user);
      // RecordEntry is listed as a pipeline processor and records each run; exactly one run must
      // name the new entry, and its root must be the connection string's path.
      var run = RecordEntry.Runs.Single(r => r.Entry.Path.Contains(user.UserName));
      Assert.Equal(Directory.Path, run.Root.Path);

      MembershipCreateStatus status;
      Assert.Null(this.provider.CreateUser(user.UserName, Directory.Password, null, null, null, true, null, out status));
      Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
    }

    [Fact]
    public void PasswordsChangeAndReset()
    {
      var user = Directory.NewUser();
      Assert.True(this.provider.ChangePassword(user.UserName, Directory.Password, "Chang3d!Pass"));
      Assert.False(this.provider.ValidateUser(user.UserName, Directory.Password));
      Assert.True(this.provider.ValidateUser(user.UserName, "Chang3d!Pass"));

      // A null answer is enough because the "ad" config does not set requiresQuestionAndAnswer,
      // while it does set enablePasswordReset.
      var reset = this.provider.ResetPassword(user.UserName, null);
      Assert.True(this.provider.ValidateUser(user.UserName, reset));
      Assert.Throws<NotSupportedException>(() => this.provider.GetPassword(user.UserName, null));
    }

    [Fact]
    public void ChangePasswordQuestionAndAnswerIsShownByGetUser()
    {
      var user = Directory.NewUser();
      // A wrong password returns false before anything is written.
      Assert.False(this.provider.ChangePasswordQuestionAndAnswer(user.UserName, "wrong", "Pet?", "Rex"));
      Assert.True(this.provider.ChangePasswordQuestionAndAnswer(user.UserName, Directory.Password, "Pet?", "Rex"));
      // The question comes back because "ad" maps the password question to the department
      // attribute.
      Assert.Equal("Pet?", this.provider.GetUser(user.UserName, false).PasswordQuestion);
    }

    [Fact]
    public void WrongPasswordsLockTheUserAndUnlockUserUnlocks()
    {
      var user = Directory.NewUser();
      // Three failed validations are expected to lock the account under the seeded domain's
      // lockout policy.
      for (var i = 0; i < 3; i++)
      {
        this.provider.ValidateUser(user.UserName, "wrong");
      }

      int total;
      var found = this.provider.FindUsersByName(user.UserName, 0, 1, out total).Cast<MembershipUser>().Single();
      Assert.True(found.IsLockedOut);
      Assert.InRange(found.LastLockoutDate, DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(1));
      Assert.True(this.provider.GetUser(user.UserName, false).IsLockedOut);
      // After the unlock, both the lock flag and a validation with the right password must
      // recover.
      Assert.True(this.provider.UnlockUser(user.UserName));
      Assert.False(this.provider.GetUser(user.UserName, false).IsLockedOut);
      Assert.True(this.provider.ValidateUser(user.UserName, Directory.Password));
    }

    [Fact]
    public void GetUserNameByEmail()
    {
      Assert.Equal("bob@corp.test", this.provider.GetUserNameByEmail("bob@corp.test"));
      Assert.Null(this.provider.GetUserNameByEmail("nobody@corp.test"));
    }

    [Fact]
    public void FindUsersByNameCountsAllAndConvertsOnlyThePage()
    {
      int total;
      // Page index 1 with size 2 must hold the third and fourth users of the full list, and total
      // counts all users, not just the page.
      var page = this.provider.FindUsersByName("*", 1, 2, out total);
      var all = this.provider.GetAllUsers(0, 1000, out total).Cast<MembershipUser>().Select(u => u.UserName).ToArray();
      Assert.Equal(all.Length, total);
      Assert.Equal(all.Skip(2).Take(2), page.Cast<MembershipUser>().Select(u => u.UserName));
      // All users come back ordered by the part of the name before '@', ignoring case.
      Assert.Equal(all.OrderBy(n => n.Split('@')[0], StringComparer.OrdinalIgnoreCase), all);

      // The switcher caps the search at 2 results, so total reports 2 instead of the full count.
      using (new LightLDAP.Common.SizeLimitSwitcher(2))
      {
        this.provider.FindUsersByName("*", 0, 10, out total);
        Assert.Equal(2, total);
      }

      Assert.Equal(new[] { "alice@corp.test" }, Names(this.provider.FindUsersByName("ali*", 0, 10, out total)));
      // With escaping on, the parentheses are matched literally and nothing is found; with
      // EscapeBitSwitcher(false) below, the same text splits into two filter terms and finds
      // alice.
      Assert.Empty(this.provider.FindUsersByName("alice@corp.test)(mail=alice@corp.test", 0, 10, out total));
      // A down-level CORP\ name matches no user name.
      Assert.Empty(this.provider.FindUsersByName(@"CORP\alice", 0, 10, out total));
      using (new LightLDAP.Common.EscapeBitSwitcher(false))
      {
        Assert.Equal(new[] { "alice@corp.test" }, Names(this.provider.FindUsersByName("alice@corp.test)(mail=alice@corp.test", 0, 10, out total)));
      }
    }

    [Fact]
    public void FindUsersByEmailFindsTheAddressOrUsersWithoutOne()
    {
      int total;
      Assert.Equal(new[] { "bob@corp.test" }, Names(this.provider.FindUsersByEmail("bob@corp.test", 0, 10, out total)));
      var user = Directory.NewUser();
      // A null address finds users without mail, such as the new user, and leaves out bob, who has
      // one.
      var none = Names(this.provider.FindUsersByEmail(null, 0, 1000, out total));
      Assert.Contains(user.UserName, none);
      Assert.DoesNotContain("bob@corp.test", none);
    }

    [Fact]
    public void SearchParametersAreChecked()
    {
      int total;
      // A negative index, a zero size, and an index whose product with the size overflows are all
      // rejected; (int.MaxValue / 2) * 3 is about 3.2 billion, which is past int.MaxValue.
      Assert.Throws<ArgumentException>(() => this.provider.FindUsersByName("*", -1, 10, out total));
      Assert.Throws<ArgumentException>(() => this.provider.FindUsersByName("*", 0, 0, out total));
      Assert.Throws<ArgumentException>(() => this.provider.FindUsersByName("*", int.MaxValue / 2, 3, out total));
      // The "filtered" config does not set enableSearchMethods, so search methods throw.
      Assert.Throws<NotSupportedException>(() => Directory.Provider("filtered").FindUsersByEmail("bob@corp.test", 0, 10, out total));
    }

    [Fact]
    public void UpdateUserWritesEmailCommentAndApproval()
    {
      var name = Directory.NewUser("before@corp.test").UserName;
      var user = this.provider.GetUser(name, false);
      user.Email = "after@corp.test";
      user.Comment = "checked";
      // UpdateUser accepts a wrapper around the user as well as the user itself.
      this.provider.UpdateUser(new Sitecore.Security.Accounts.MembershipUserWrapper(user));
      user = this.provider.GetUser(name, false);
      Assert.Equal(new[] { "after@corp.test", "checked" }, new[] { user.Email, user.Comment });

      user.Comment = string.Empty;
      user.IsApproved = false;
      this.provider.UpdateUser(user);
      user = this.provider.GetUser(name, false);
      // An empty comment is stored as this placeholder text.
      Assert.Equal("Please enter a comment here", user.Comment);
      Assert.False(user.IsApproved);
      // Clearing IsApproved disables the account, so the right password no longer validates.
      Assert.False(this.provider.ValidateUser(name, Directory.Password));

      var unique = new SitecoreADMembershipProvider();
      unique.Initialize("unique", Directory.Config("Administrator@corp.test", "requiresUniqueEmail", "true"));
      user = unique.GetUser(name, false);
      // Setting the user's own name as the mail twice must succeed, so the uniqueness check does
      // not count the user itself.
      user.Email = name;
      unique.UpdateUser(user);
      user.Email = name;
      unique.UpdateUser(user);
      user.Email = "bob@corp.test";
      // bob already has this address, so the update throws and the stored mail stays as before.
      Assert.Throws<ProviderException>(() => unique.UpdateUser(user));
      Assert.Equal(name, unique.GetUser(name, false).Email);
    }

    [Fact]
    public void DeleteUserRemovesTheEntry()
    {
      var name = Directory.NewUser().UserName;
      Assert.True(this.provider.DeleteUser(name, true));
      Assert.Null(this.provider.GetUser(name, false));
      // A second delete finds no entry and returns false; a down-level name throws instead.
      Assert.False(this.provider.DeleteUser(name, true));
      Assert.Throws<ArgumentException>(() => this.provider.DeleteUser(@"CORP\alice", true));
    }

    [Fact]
    public void TheCustomFilterKeepsOutUsersOutsideIt()
    {
      var filtered = Directory.Provider("filtered");
      // alice is in Staff and bob is not, so the custom filter hides bob from validation, lookup
      // by name and lookup by email.
      Assert.True(filtered.ValidateUser("alice@corp.test", Directory.Password));
      Assert.NotNull(filtered.GetUser("alice@corp.test", false));
      Assert.False(filtered.ValidateUser("bob@corp.test", Directory.Password));
      Assert.Null(filtered.GetUser("bob@corp.test", false));
      Assert.Null(filtered.GetUserNameByEmail("bob@corp.test"));

      // AdMembershipProvider takes the same customFilter key directly.
      var inner = new AdMembershipProvider();
      inner.Initialize("inner", Directory.Config("Administrator@corp.test", "customFilter", "(memberOf=CN=Staff,CN=Users,DC=corp,DC=test)"));
      Assert.True(inner.ValidateUser("alice@corp.test", Directory.Password));
    }

    [Fact]
    public void WithoutNotificationTheCacheServesUntilAFailedValidation()
    {
      var cached = Directory.Provider("nonotify");
      var name = Directory.NewUser("first@corp.test").UserName;
      int total;
      // The search fills the cache, so the direct mail change stays unseen until a failed
      // validation drops the cached user.
      cached.FindUsersByName(name, 0, 1, out total);
      SetMail(name, "second@corp.test");
      Assert.Equal("first@corp.test", cached.GetUser(name, false).Email);
      cached.ValidateUser(name, "wrong");
      Assert.Equal("second@corp.test", cached.GetUser(name, false).Email);
    }

    internal static void SetMail(string name, string mail)
    {
      // Builds the DN as CN=<full user name> under CN=Users, the form in which the tests expect
      // created users to be stored.
      var entry = Directory.Entry("CN=" + name + ",CN=Users,DC=corp,DC=test");
      entry.Properties["mail"].Value = mail;
      entry.CommitChanges();
    }

    private static string[] Names(MembershipUserCollection users)
    {
      return users.Cast<MembershipUser>().Select(u => u.UserName).ToArray();
    }
  }
}
