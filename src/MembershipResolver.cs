namespace LightLDAP
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Configuration.Provider;
    using System.Linq;
    using System.Text;
    using LightLDAP.ActiveDirectory;
    using LightLDAP.Configurations;
    using LightLDAP.DataSource;
    using LightLDAP.Diagnostic;
    using LightLDAP.Helpers;
    using LightLDAP.Resources;
    using LightLDAP.Utility;
    using Sitecore.Diagnostics;
    using Sitecore.StringExtensions;

    /// <summary>
    ///     This class represents the underlying provider that is uses by <see cref="LightLDAP.ActiveDirectoryService"></see> 
    ///     class to bind to Active Directory endpoint. All public <see cref="System.Web.Security.RoleProvider"></see> methods
    ///     are backed up by corresponding implementations of AD resolvers.
    /// </summary>
    public class MembershipResolver : IAdProvider
    {
        #region Fields

        /// <summary>
        ///     Provides API for a custom user-provided filter expression (syntax-independent).
        /// </summary>
        private FilterProvider customFilterProvider;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="MembershipResolver"></see> class.
        /// </summary>
        protected internal MembershipResolver()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        ///     Gets the connection string used for communication with directory service.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        ///     Gets the name of AD attribute value against which username is matched.
        /// </summary>
        public string AttributeMapRoleName { get; internal set; }

        /// <summary>
        ///     Gets the root directory entry.
        /// </summary>
        public IDirectoryEntry Root { get; internal set; }

        /// <summary>
        ///     Facade over available storage systems (that are able to emulate database entity).
        /// </summary>
        public PartialDataSource Source { get; internal set; }

        #endregion Properties

        #region Public Methods

        public virtual IDirectorySearcher GetAdSearcher()
        {
            return this.GetAdSearcher(true);
        }

        /// <summary>
        ///     Creates an instance of AD searcher object, optionally using the custom filter provider.
        /// </summary>
        /// <param name="applyFilterProvider">
        ///     If set to <c>true</c> will apply filter provider; otherwise no filter will be applied.
        /// </param>
        /// <returns>
        ///     Instance of <see cref="IDirectorySearcher"></see> object.
        /// </returns>
        public virtual IDirectorySearcher GetAdSearcher(bool applyFilterProvider)
        {
            // A new searcher is created for each call, and callers dispose it after a single
            // query.
            var searcher = new DefaultSearcher();
            if (applyFilterProvider)
            {
                // When applyFilterProvider is false the searcher has no FilterProvider, so the
                // configured customFilter does not narrow its results.
                searcher.FilterProvider = this.customFilterProvider;
            }

            return searcher;
        }

        /// <summary>
        ///     Gets the directory entry using specified username and password.
        /// </summary>
        /// <param name="connectionString">
        ///     The LDAP connection string.
        /// </param>
        /// <param name="user">
        ///     The user.
        /// </param>
        /// <param name="password">
        ///     The password.
        /// </param>
        /// <param name="types">
        ///     The <see cref="AuthenticationTypes"></see> for specifying security settings.
        /// </param>
        /// <exception cref="Exception">
        ///     Exception is thrown if no valid directory entry exist.
        /// </exception>
        /// <returns>
        ///     Instance of <see cref="IDirectoryEntry"></see> provided that user has valid login and password.
        /// </returns>
        public virtual IDirectoryEntry GetDirectoryEntry(string connectionString, string user, string password, AuthenticationTypes types)
        {
            if (this.DirectoryEntryExists(connectionString, user, password, types))
            {
                return new LightLDAP.ActiveDirectory.DirectoryEntry(connectionString, user, password, types);
            }

            // A missing or unbindable entry ends Initialize with an exception, so the resolver
            // never keeps a null Root.
            throw new Exception();
        }

        /// <summary>
        ///     Gets a list of all users within a specified role.
        /// </summary>
        /// <param name="roleName">
        ///     The name of the role to get the list of users for.
        /// </param>
        /// <returns>
        ///     string list of users within a specified role.
        /// </returns>
        public IEnumerable<string> GetRoleMembers(string roleName)
        {
            // Always try to get members from cache first.
            var enumerable = this.Source.GetMembers(roleName);
            if (enumerable != null)
            {
                return enumerable;
            }

            // Indirect members are not included, and a missing role throws ProviderException
            // rather than returning an empty list.
            enumerable = this.GetRoleMembers(roleName, "*", false, true);
            this.Source.SetMembers(roleName, enumerable);

            return enumerable;
        }

        /// <summary>
        ///     Gets a list of users within a specified that are matching the user pattern/filter.
        /// </summary>
        /// <param name="roleName">
        ///     The name of the role to get the list of users for. 
        /// </param>
        /// <param name="userPattern">
        ///     The search query pattern. Sample usage is as follow:
        ///     <code>provider.GetRoleMembers("Owners", "*son")</code>
        /// </param>
        /// <returns>
        ///     string list of users within a specified role that are matching the user pattern.
        /// </returns>
        /// <seealso cref="GetRoleMembers(string)"/>
        public IEnumerable<string> GetRoleMembers(string roleName, string userPattern)
        {
            IEnumerable<string> enumerable;

            // Always try to get members from cache first.
            if (userPattern == "*")
            {
                enumerable = this.Source.GetMembers(roleName);
                if (enumerable != null)
                {
                    return enumerable;
                }
            }

            enumerable = this.GetRoleMembers(roleName, userPattern, false, true);

            if (userPattern == "*")
            {
                this.Source.SetMembers(roleName, enumerable);
            }

            return enumerable;
        }

        /// <summary>
        ///     Gets the list of roles of which a user is a direct member. This method will assume that user directly assigned 
        ///     to all parent roles without using indirect recursion (e.g. member of group that is a member of another group 
        ///     which is a member of another group).
        /// </summary>
        /// <param name="username">
        ///     The username.
        /// </param>
        /// <returns>
        ///     String list of role names.
        /// </returns>
        public IEnumerable<string> GetRolesForUser(string username)
        {
            // Try to get roles from existing collection first.
            var roles = this.Source.GetParentsRoles(username);
            if (roles != null)
            {
                // ToArray copies the cached sequence, so callers cannot change what the cache
                // holds.
                return roles.ToArray();
            }

            // The primary group must be resolved separately because memberOf, which
            // GetUserMembership reads, does not include it.
            string primaryGroup = this.GetUserPrimaryGroup(username);
            roles = this.GetUserMembership(username, primaryGroup, Settings.IndirectMembership);
            this.Source.SetParentsRoles(username, roles);

            return roles;
        }

        /// <summary>
        ///     The MembershipResolver Initialize method.
        /// </summary>
        /// <param name="name">
        ///     The friendly name of the provider.
        /// </param>
        /// <param name="config">
        ///     A collection of the name/value pairs representing the provider-specific attributes specified in
        ///     the configuration for this provider.
        /// </param>
        public virtual void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            this.customFilterProvider = new FilterProvider(config["customFilter"]);
            // connectionStringName is removed after it is consumed, so it is not passed on with
            // the remaining provider attributes.
            this.ConnectionString = LDAPPathUtil.GetConnectionString(config["connectionStringName"]);

            config.Remove("connectionStringName");

            string username = config["username"];
            string password = config["password"];

            // Notification is on unless the config value says otherwise. An absent value defaults
            // to "1".
            bool useNotification = Sitecore.MainUtil.GetBool(config["useNotification"] ?? "1", true);

            const AuthenticationTypes Flags = AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing;

            // Binding happens here, so a wrong connection string or wrong credentials fail
            // initialization instead of failing the first query.
            this.Root = this.GetDirectoryEntry(this.ConnectionString, username, password, Flags);
            // The attribute used to match usernames defaults to sAMAccountName. Every user filter
            // and every returned member name depends on this value.
            this.AttributeMapRoleName = config["attributeMapUsername"] ?? ObjectAttribute.SAMAccountName;

            this.Source = DataStorageContainer.GetPartialSource(this.ConnectionString, username, password, this.AttributeMapRoleName, useNotification);
        }

        /// <summary>
        ///     Gets a value indicating whether the specified user is in the specified role for the configured
        ///     applicationName.
        /// </summary>
        /// <param name="username">
        ///     The username to search for.
        /// </param>
        /// <param name="roleName">
        ///     The role to search in.
        /// </param>
        /// <returns>
        ///     True if the specified user is in the specified role for the configured applicationName; otherwise, false.
        /// </returns>
        public bool IsUserInRole(string username, string roleName)
        {
            return this.IsUserInRole(username, roleName, Settings.IndirectMembership);
        }

        /// <summary>
        ///     Gets a value indicating whether the specified user is in the specified role for the configured
        ///     applicationName.
        /// </summary>
        /// <param name="username">
        ///     The username to search for.
        /// </param>
        /// <param name="roleName">
        ///     The role to search in.
        /// </param>
        /// <param name="assumeIndirectMembership">
        ///     Determines whether indirect search should be performed (e.g. 
        ///     domain\coreadmin may not contain domain\Developers within its 'Properties \ Member Of' collection
        ///     but domain\Developers may have domain\coreadmin on 'Properties \ Members'.        
        /// </param>
        /// <returns>
        ///     True if the specified user is in the specified role for the configured applicationName; otherwise, false.
        /// </returns>
        public bool IsUserInRole(string username, string roleName, bool assumeIndirectMembership)
        {
            return this.IsUserInRole(username, roleName, assumeIndirectMembership, new HashSet<string>(new[] { roleName }, StringComparer.OrdinalIgnoreCase));
        }

        private bool IsUserInRole(string username, string roleName, bool assumeIndirectMembership, ISet<string> visitedRoles)
        {
            var results = this.Source.IsInRole(username, roleName);
            if (results.HasValue)
            {
                return results.Value;
            }

            string filter = "(&(objectCategory=group)({0}={1}))".FormatWith(ObjectAttribute.SAMAccountName, EscapeHelper.EscapeCharacters(roleName));

            ISearchResult searchResult;
            using (var searcher = this.GetAdSearcher())
            {
                searchResult = searcher.FindOne(this.Root, filter, ObjectAttribute.PrimaryGroupToken);
            }

            if (searchResult == null)
            {
                ConditionLog.Debug(SR.GetString(SR.USER_IN_ROLE_NOT_FOUND), roleName);
                return false;
            }

            var primaryToken = searchResult.GetInt(ObjectAttribute.PrimaryGroupToken);
            var dnParser = DNParser.Parse(searchResult.Path);

            // A user is a direct member if the group is their primary group or the group's DN
            // appears in their memberOf values. The primary group has to be matched through
            // primaryGroupID because it is not listed in memberOf. For example, a group whose
            // primaryGroupToken is 513 matches every user whose primaryGroupID is 513.
            filter = "(&(objectCategory=person)({0}={1})(|(primaryGroupID={2})(memberOf={3})))".FormatWith(this.AttributeMapRoleName, EscapeHelper.EscapeCharacters(username), primaryToken, EscapeHelper.EscapeCharacters(dnParser.ToString()));

            ISearchResult userResult;
            using (var searcher = this.GetAdSearcher())
            {
                userResult = searcher.FindOne(this.Root, filter);
            }

            if (userResult != null)
            {
                ConditionLog.Debug(SR.GetString(SR.USER_IN_ROLE_USER_FOUND), userResult, searchResult);
                return true;
            }

            if (!assumeIndirectMembership)
            {
                return false;
            }

            #region Prohibited memberships

            ConditionLog.Debug(SR.GetString(SR.USER_IN_ROLE_INDIRECT));

            // This finds groups that list the role's group in their own memberOf, then recurses
            // into each of them not yet visited, with indirect search still enabled, so nesting
            // cycles end. Each level adds two searches per nested group, so deep nesting
            // multiplies directory queries. The recursive calls also read and use the cache,
            // through Source.IsInRole, before searching.
            string finalFilter = "(&(objectCategory=group)(memberOf={0}))".FormatWith(EscapeHelper.EscapeCharacters(dnParser.ToString()));

            ISearchResultCollection searchResultCollection = null;
            using (var searcher = this.GetAdSearcher())
            {
                searchResultCollection = searcher.SafeFindAll(this.Root, finalFilter);
            }

            if (searchResultCollection != null)
            {
                foreach (ISearchResult sr in searchResultCollection)
                {
                    var nestedDnParser = DNParser.Parse(sr.Path);
                    string result;
                    using (var searcher = this.GetAdSearcher())
                    {
                        result = searcher.GetSAMAccountNameByDN(this.Root, nestedDnParser.ToString());
                    }

                    // The recursion checks whether the user belongs to a group nested under the
                    // role. A true result at any depth ends the loop at once.
                    if (!string.IsNullOrEmpty(result) && visitedRoles.Add(result) && this.IsUserInRole(username, result, true, visitedRoles))
                    {
                        return true;
                    }
                }
            }

            #endregion Prohibited memberships

            return false;
        }

        #endregion Public Methods

        #region Private/Internal Methods

        /// <summary>
        ///     Determines if <see cref="System.DirectoryServices.DirectoryEntry"></see> exists.
        /// </summary>
        /// <param name="path">
        ///     The path or DN value.
        /// </param>
        /// <param name="username">
        ///     The username of the user to bind to the server.
        /// </param>
        /// <param name="password">
        ///     The password for the specified user.
        /// </param>
        /// <param name="types">
        ///     The <see cref="AuthenticationTypes"></see> to indicate authentication type.
        /// </param>
        /// <returns>
        ///     True if directory entry exist; otherwise false.
        /// </returns>
        private bool DirectoryEntryExists(string path, string username, string password, AuthenticationTypes types)
        {
            using (var entry = new System.DirectoryServices.DirectoryEntry(path, username, password, types))
            {
                try
                {
                    // Reading NativeObject forces the actual bind to the directory. Constructing
                    // the entry alone does not contact the server, so failures only surface here.
                    return entry.NativeObject != null;
                }
                catch (System.Runtime.InteropServices.COMException exception)
                {
                    Log.Error("Active Directory existing checking exception: " + exception, this);

                    // Only these three bind failures make the entry count as absent. Any other COM
                    // error is rethrown to the caller after being logged.
                    if (exception.ErrorCode == -2147016656
                        || exception.ErrorCode == -2147024893
                        || exception.ErrorCode == -2147022676)
                    {
                        return false;
                    }

                    throw;
                }
            }
        }

        /// <summary>
        ///     Gets a list of users within a specified that are matching the user pattern/filter.
        /// </summary>
        private IEnumerable<string> GetRoleMembers(string roleName, string userPattern, bool includeIndirectMembers, bool throwIfRoleNotExist)
        {
            var users = new List<string>();
            string filter = "(&(objectCategory=group)({0}={1}))".FormatWith(ObjectAttribute.SAMAccountName, EscapeHelper.EscapeCharacters(roleName));

            ISearchResult searchResult;
            using (var searcher = this.GetAdSearcher())
            {
                searchResult = searcher.FindOne(this.Root, filter, ObjectAttribute.PrimaryGroupToken);
            }

            if (searchResult == null)
            {
                ConditionLog.Debug(SR.GetString(SR.GET_ROLE_MEMBERS), roleName);

                if (throwIfRoleNotExist)
                {
                    throw new ProviderException(SR.GetString(SR.ROLE_NOT_EXIST, roleName));
                }

                return users;
            }

            var dnParser = DNParser.Parse(searchResult.Path);
            int primaryToken = searchResult.GetInt(ObjectAttribute.PrimaryGroupToken);

            // The user pattern is escaped with the second argument false, unlike the other calls.
            // This keeps "*" usable as a wildcard, so "*son" matches every name ending in "son".
            string finalFilter = "(&(objectCategory=person)({0}={1})(|(primaryGroupID={2})(memberOf={3})))".FormatWith(this.AttributeMapRoleName, EscapeHelper.EscapeCharacters(userPattern, false), primaryToken, EscapeHelper.EscapeCharacters(dnParser.ToString()));

            ISearchResultCollection searchResultCollection = null;
            using (var searcher = this.GetAdSearcher())
            {
                searchResultCollection = searcher.SafeFindAll(this.Root, finalFilter);
            }

            if (searchResultCollection != null)
            {
                ConditionLog.Debug(SR.GetString(SR.GET_ROLE_MEMBERS_CONTAINS), roleName, userPattern);

                foreach (ISearchResult result in searchResultCollection)
                {
                    // Entries without the mapped attribute add null here. They are dropped by the
                    // null-or-empty filter at the end of the method.
                    users.Add(result.GetString(this.AttributeMapRoleName));
                }

                if (includeIndirectMembers)
                {
                    ConditionLog.Debug(SR.GetString(SR.GET_ROLE_MEMBERS_SEARCH));

                    string groupFilter = "(&(objectCategory=group)(memberOf={0}))".FormatWith(EscapeHelper.EscapeCharacters(dnParser.ToString()));

                    ISearchResultCollection resultCollection = null;
                    using (var searcher = this.GetAdSearcher())
                    {
                        resultCollection = searcher.SafeFindAll(this.Root, groupFilter);
                    }

                    if (resultCollection != null)
                    {
                        foreach (ISearchResult sr in resultCollection)
                        {
                            var nestedDnParser = DNParser.Parse(sr.Path);

                            string result;
                            using (var searcher = this.GetAdSearcher())
                            {
                                result = searcher.GetSAMAccountNameByDN(this.Root, nestedDnParser.ToString());
                            }

                            if (!string.IsNullOrEmpty(result))
                            {
                                // Nested groups are searched with throwIfRoleNotExist false, so a
                                // nested group that cannot be resolved adds nothing instead of
                                // aborting the whole listing.
                                users.AddRange(this.GetRoleMembers(result, userPattern, true, false));
                            }
                        }
                    }
                }
            }

            // The returned sequence is lazy. Distinct and Where run each time it is enumerated,
            // including after it has been stored in the cache.
            return users.Distinct().Where(s => !string.IsNullOrEmpty(s));
        }

        /// <summary>
        ///     Gets the user membership.
        /// </summary>
        /// <param name="roleNames">
        ///     Names of the roles.
        /// </param>
        /// <param name="visitedRoles">
        ///     Names of the roles already reached; the recursion follows none of them twice.
        /// </param>
        /// <returns>
        ///     String list of names.
        /// </returns>
        private IEnumerable<string> GetUserMembership(IEnumerable<string> roleNames, ISet<string> visitedRoles)
        {
            var users = new List<string>();

            foreach (string roleName in roleNames)
            {
                string filter = "(&(objectCategory=group)({0}={1}))".FormatWith(ObjectAttribute.SAMAccountName, EscapeHelper.EscapeCharacters(roleName));

                ISearchResult searchResult;
                using (var searcher = this.GetAdSearcher())
                {
                    searchResult = searcher.FindOne(this.Root, filter, ObjectAttribute.MemberOf);
                }

                if (searchResult != null)
                {
                    ConditionLog.Debug(SR.GetString(SR.GET_USER_MEMBERSHIP_NESTED), roleName);

                    IEnumerable<string> results;
                    using (var searcher = this.GetAdSearcher())
                    {
                        // The query is lazy and captures the searcher. It is enumerated twice, by
                        // AddRange and by the recursive call, after the using block has disposed
                        // that searcher. Each enumeration also issues the DN lookups again.
                        results = searchResult.GetStrings(ObjectAttribute.MemberOf)
                        .Select(s => searcher.GetSAMAccountNameByDN(this.Root, s))
                        .Distinct().Where(s => !string.IsNullOrEmpty(s));
                    }

                    users.AddRange(results);
                    // Recursion follows memberOf upward through parent groups it has not visited
                    // yet, so nesting cycles end.
                    users.AddRange(this.GetUserMembership(results.Where(visitedRoles.Add), visitedRoles));
                }
            }

            return users.Distinct();
        }

        /// <summary>
        ///     Gets the user membership.
        /// </summary>
        /// <param name="username">
        ///     The username.
        /// </param>
        /// <param name="primaryGroupName">
        ///     Name of the primary group.
        /// </param>
        /// <param name="includeIndirectMembership">
        ///     If set to <c>true</c> include indirect memberships in return; otherwise only direct membership returned.
        /// </param>
        /// <returns>
        ///     String list containing names of the roles.
        /// </returns>
        private IEnumerable<string> GetUserMembership(string username, string primaryGroupName, bool includeIndirectMembership)
        {
            string filter = "(&(objectCategory=person)({0}={1}))".FormatWith(this.AttributeMapRoleName, EscapeHelper.EscapeCharacters(username));

            var users = new List<string>();

            IEnumerable<object> collection;
            using (var searcher = this.GetAdSearcher())
            {
                collection = searcher.FindLargeAttributeRange(this.Root, filter, ObjectAttribute.MemberOf);
            }

            if (collection != null)
            {
                ConditionLog.Debug(SR.GetString(SR.USER_MEMBEROF_FOUND), username);

                foreach (string s in collection)
                {
                    string result;
                    using (var searcher = this.GetAdSearcher())
                    {
                        result = searcher.GetSAMAccountNameByDN(this.Root, s);
                    }

                    if (!string.IsNullOrEmpty(result))
                    {
                        users.Add(result);
                    }
                }

                // The primary group is added only when the memberOf lookup returned a collection.
                // A user found with no collection gets an empty result, even if they have a
                // primary group.
                if (!string.IsNullOrEmpty(primaryGroupName))
                {
                    ConditionLog.Debug(SR.GetString(SR.GET_USER_MEMBERSHIP_PRIMARY), primaryGroupName, username);
                    users.Add(primaryGroupName);
                }

                if (includeIndirectMembership)
                {
                    ConditionLog.Debug(SR.GetString(SR.GET_USER_MEMBERSHIP_INDIRECT), username);
                    // The current users list is passed to the recursive call while AddRange
                    // appends its result to that same list. The argument is enumerated during the
                    // append.
                    users.AddRange(this.GetUserMembership(users, new HashSet<string>(users, StringComparer.OrdinalIgnoreCase)));
                }
            }

            // Results are sorted so the cached role list is de-duplicated and in name order.
            return users.Distinct().OrderBy(s => s);
        }

        /// <summary>
        ///     Gets the user primary group.
        /// </summary>
        /// <param name="userName">
        ///     Name of the user.
        /// </param>
        /// <returns>
        ///     Null reference if user could not be found; otherwise primary group name.
        /// </returns>
        private string GetUserPrimaryGroup(string userName)
        {
            string filter = "(&(objectCategory=person)({0}={1}))".FormatWith(this.AttributeMapRoleName, EscapeHelper.EscapeCharacters(userName));

            ISearchResult searchResult;
            using (var searcher = this.GetAdSearcher())
            {
                searchResult = searcher.FindOne(this.Root, filter, ObjectAttribute.PrimaryGroupID);
            }

            string primaryGroup = null;
            if (searchResult != null)
            {
                ConditionLog.Debug(SR.GetString(SR.USER_PRIMARY_GROUP_FOUND_USER), userName);

                var primaryGroupID = searchResult.GetInt(ObjectAttribute.PrimaryGroupID);

                IDirectoryEntry directoryEntry = searchResult.GetDirectoryEntry();
                // tokenGroups is a constructed attribute and is only loaded when explicitly
                // requested through RefreshCache.
                directoryEntry.RefreshCache(new[] { ObjectAttribute.TokenGroups });

                var expression = new StringBuilder();
                expression.Append("(|");

                // The OR filter matches every security group in the user's token, including nested
                // groups. If the token has no groups, the filter is "(|)".
                foreach (byte[] tokenGroupSID in directoryEntry.Properties[ObjectAttribute.TokenGroups])
                {
                    expression.AppendFormat("(objectSid={0})", StringUtil.BuildOctetString(tokenGroupSID));
                }

                expression.Append(")");

                ConditionLog.Debug(SR.GetString(SR.USER_PRIMARY_GROUP_START), userName);

                ISearchResultCollection searchResults = null;
                using (var searcher = this.GetAdSearcher())
                {
                    searchResults = searcher.SafeFindAll(this.Root, expression.ToString(), ObjectAttribute.PrimaryGroupToken, ObjectAttribute.SAMAccountName);
                }

                if (searchResults != null)
                {
                    foreach (ISearchResult tokenGroup in searchResults)
                    {
                        int primaryGroupToken = tokenGroup.GetInt(ObjectAttribute.PrimaryGroupToken);
                        // The primary group is the group whose primaryGroupToken equals the user's
                        // primaryGroupID. Only the first match is used, and the result stays null
                        // when none is found.
                        if (primaryGroupID == primaryGroupToken)
                        {
                            primaryGroup = tokenGroup.GetString(ObjectAttribute.SAMAccountName);

                            ConditionLog.Debug(SR.GetString(SR.USER_PRIMARY_GROUP_FOUND), primaryGroup, userName);
                            break;
                        }
                    }
                }
            }

            return primaryGroup;
        }

        #endregion Private/Internal Methods
    }
}
