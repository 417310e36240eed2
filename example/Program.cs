/*
 * Command-line harness for the membership provider and role resolver configured in App.config. The
 * first argument picks a verb, and the remaining arguments go to the matching Membership, provider
 * or role call, whose result is printed. A missing argument is passed on as null rather than
 * failing. Any exception thrown inside the switch, including a bad number for the "all" verb, is
 * printed as its type name and message instead of ending the run.
 */
namespace Example
{
  using System;
  using System.Collections.Specialized;
  using System.Configuration;
  using System.Linq;
  using System.Security.Principal;
  using System.Web.Configuration;
  using System.Web.Security;
  using LightLDAP;

  /// <summary>
  /// Does the host's part: Membership creates the provider from App.config, and each verb calls the
  /// matching member and prints what comes back.
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      // Gives null for an absent argument instead of throwing, so each verb runs with fewer
      // arguments and the called member decides what null means; "get" with no name calls GetUser
      // with a null name.
      Func<int, string> arg = i => i < args.Length ? args[i] : null;
      // Shared out target of the find and "all" verbs, which receive the provider's count of
      // matches into it.
      int total;
      try
      {
        // Verbs match case-sensitively; a missing verb gives null, which falls to the default
        // branch and prints the verb list.
        switch (arg(0))
        {
          case "validate": Console.WriteLine(Membership.ValidateUser(arg(1), arg(2))); break;
          // An argument beginning "S-1-" is parsed as a SID and looked up by provider key;
          // anything else, null included, is looked up as a user name.
          case "get": Print(arg(1) != null && arg(1).StartsWith("S-1-") ? Membership.GetUser(new SecurityIdentifier(arg(1))) : Membership.GetUser(arg(1))); break;
          case "create":
            MembershipCreateStatus status;
            // Creates an approved user with no password question or answer; the status is printed
            // after the user, so a failed create shows "(no user)" followed by the reason.
            Print(Membership.CreateUser(arg(1), arg(2), arg(3), null, null, true, out status));
            Console.WriteLine(status);
            break;
          case "delete": Console.WriteLine(Membership.DeleteUser(arg(1))); break;
          case "update":
            var user = Membership.GetUser(arg(1));
            if (user != null)
            {
              user.Email = arg(2);
              user.Comment = arg(3);
              // Any fourth argument other than the exact text "false", including none, approves
              // the user.
              user.IsApproved = arg(4) != "false";
              Membership.UpdateUser(user);
            }

            // Reads the user again after the update, so the printed values come from the provider
            // and not from the locally edited object; an unknown name skips the update and prints
            // "(no user)".
            Print(Membership.GetUser(arg(1)));
            break;
          // Always lists the first page of at most 100 matches.
          case "find-name": Print(Membership.FindUsersByName(arg(1), 0, 100, out total), total); break;
          case "find-email": Print(Membership.FindUsersByEmail(arg(1), 0, 100, out total), total); break;
          // Page index and size default to 0 and 100; a non-numeric value makes int.Parse throw,
          // which the catch below prints.
          case "all": Print(Membership.GetAllUsers(int.Parse(arg(1) ?? "0"), int.Parse(arg(2) ?? "100"), out total), total); break;
          case "change-password": Console.WriteLine(Membership.Provider.ChangePassword(arg(1), arg(2), arg(3))); break;
          case "change-qa": Console.WriteLine(Membership.Provider.ChangePasswordQuestionAndAnswer(arg(1), arg(2), arg(3), arg(4))); break;
          case "reset": Console.WriteLine(Membership.Provider.ResetPassword(arg(1), arg(2))); break;
          case "password": Console.WriteLine(Membership.Provider.GetPassword(arg(1), arg(2))); break;
          case "unlock": Console.WriteLine(Membership.Provider.UnlockUser(arg(1))); break;
          case "name-by-email": Console.WriteLine(Membership.GetUserNameByEmail(arg(1)) ?? "(none)"); break;
          case "online": Console.WriteLine(Membership.GetNumberOfUsersOnline()); break;
          // Each role verb builds a fresh resolver through Roles.Create.
          case "roles": Console.WriteLine(string.Join(", ", Roles.Create().GetRolesForUser(arg(1)))); break;
          case "in-role": Console.WriteLine(Roles.Create().IsUserInRole(arg(1), arg(2))); break;
          // Without a second argument the member query uses "*".
          case "members": Console.WriteLine(string.Join(", ", Roles.Create().GetRoleMembers(arg(1), arg(2) ?? "*"))); break;
          case "property":
            // Builds a throwaway profile property whose CustomProviderData is the first argument,
            // gets a value object for it from the configured factory, and stores the second
            // argument as the value. It then prints the directory type and attribute name that
            // ADSettingsProperty reports, the value's byte size and its parameter array.
            var setting = new SettingsProperty("property");
            setting.Attributes["CustomProviderData"] = arg(1);
            var property = new ADSettingsProperty(setting);
            var value = LightLDAP.Configurations.Settings.SettingsPropertyValueInstance.GetSettingsPropertyValue(property);
            value.PropertyValue = arg(2);
            Console.WriteLine("type: {0}, attribute: {1}, size: {2}, parameters: {3}", property.ADType, property.ADName, value.Size, string.Join(", ", value.ToParamArray()));
            break;
          default:
            Console.WriteLine("verbs: validate, get, create, delete, update, find-name, find-email, all, change-password, change-qa, reset, password, unlock, name-by-email, online, roles, in-role, members, property");
            break;
        }
      }
      catch (Exception e)
      {
        // Only the exception's type name and message are printed, not its stack trace.
        Console.WriteLine(e.GetType().Name + ": " + e.Message);
      }
    }

    private static void Print(MembershipUser user)
    {
      // The provider user key is printed under the label sid.
      Console.WriteLine(user == null ? "(no user)" : string.Format("{0} <{1}> sid={2} approved={3} locked={4} created={5} password-changed={6} question={7} comment={8}", user.UserName, user.Email, user.ProviderUserKey, user.IsApproved, user.IsLockedOut, user.CreationDate, user.LastPasswordChangedDate, user.PasswordQuestion, user.Comment));
    }

    private static void Print(MembershipUserCollection users, int total)
    {
      foreach (MembershipUser user in users)
      {
        Print(user);
      }

      // The total is the provider's count of all matches and can exceed the number of users
      // printed above it when the match spans more than one page.
      Console.WriteLine("total: " + total);
    }

    /// <summary>
    /// The role resolver, initialized from the membership provider's connection settings.
    /// </summary>
    private class Roles : MembershipResolver
    {
      /// <summary>
      /// Finds the current default provider's entry in the membership section by name and copies
      /// its connectionStringName, connectionUsername and connectionPassword parameters into the
      /// keys connectionStringName, username and password passed to Initialize.
      /// </summary>
      public static Roles Create()
      {
        var settings = ((MembershipSection)ConfigurationManager.GetSection("system.web/membership")).Providers[Membership.Provider.Name].Parameters;
        var roles = new Roles();
        roles.Initialize("roles", new NameValueCollection { { "connectionStringName", settings["connectionStringName"] }, { "username", settings["connectionUsername"] }, { "password", settings["connectionPassword"] } });
        return roles;
      }
    }
  }
}
