/*
 * Builds a new LDAP connection on each call, set for protocol version 3, Negotiate authentication,
 * no referral chasing, and signed and sealed traffic. The connection comes back unbound; the
 * caller binds it and owns its disposal.
 */
namespace LightLDAP.Helpers
{
  using System.DirectoryServices.Protocols;
  using System.Net;
  using Sitecore.Diagnostics;

  public class ConnectionPool
  {
    public static LdapConnection GetConnection(string path, string user, string password)
    {
      Assert.ArgumentNotNull(path, "path");
      // Only path is checked; user and password go into the credential unchanged.
      return GetConnection(path, new NetworkCredential(user, password));
    }

    public static LdapConnection GetConnection(string path, NetworkCredential credential)
    {
      var directory = new LdapDirectoryIdentifier(path);
      var connection = new LdapConnection(directory, credential, AuthType.Negotiate);
      
      connection.SessionOptions.ProtocolVersion = 3;
      connection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
      //Must be called after setting the version to perform successful negotiation with AD.
      connection.SessionOptions.Sealing = true;
      connection.SessionOptions.Signing = true;

      return connection;
    }
  }
}
