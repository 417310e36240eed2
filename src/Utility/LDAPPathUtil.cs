using System;
using System.Configuration;
using System.Configuration.Provider;

namespace LightLDAP.Utility
{
    /// <summary>
    /// Parts of an LDAP path such as "LDAP://server:389/CN=Users,DC=corp,DC=test".
    /// </summary>
    public class LDAPPathUtil
    {
        /// <summary>
        /// "LDAP://server:389/CN=Users,DC=corp,DC=test" gives "server:389".
        /// </summary>
        public static string GetServer(string path)
        {
            var server = path.Substring(path.IndexOf("://", StringComparison.Ordinal) + 3);
            var slash = server.IndexOf('/');
            return slash < 0 ? server : server.Substring(0, slash);
        }

        /// <summary>
        /// The domain part: "DC=corp,DC=test" for the path above, empty when there is none.
        /// </summary>
        public static string GetDC(string path)
        {
            var index = path.IndexOf("DC=", StringComparison.OrdinalIgnoreCase);
            return index < 0 ? string.Empty : path.Substring(index);
        }

        /// <summary>
        /// The name from the first OU, or the domain when there is no OU, of a path or a distinguished
        /// name: "CN=jdoe,OU=Sales,DC=corp,DC=test" gives "OU=Sales,DC=corp,DC=test".
        /// </summary>
        public static string GetFullOUName(string path)
        {
            var index = path.IndexOf("OU=", StringComparison.OrdinalIgnoreCase);
            return index < 0 ? GetDC(path) : path.Substring(index);
        }

        public static string GetUniqueKey(string path, string user)
        {
            return (path + "|" + user).ToLowerInvariant();
        }

        public static string GetConnectionString(string connectionStringName)
        {
            var connectionString = ConfigurationManager.ConnectionStrings[connectionStringName ?? string.Empty];
            if (connectionString == null)
            {
                throw new ProviderException("The connection string '" + connectionStringName + "' was not found.");
            }

            return connectionString.ConnectionString;
        }
    }
}
