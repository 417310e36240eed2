/*
 * Settings bag for an AD membership provider, filled in two steps. Initialize reads the provider
 * config, falling back to defaults where a key is missing. InitializeHidden uses reflection to
 * read private fields of the provider's hidden settings type and of its directoryInfo object,
 * calls that object's methods for the path and credentials, and builds Root from them. Field and
 * method names must match those types exactly.
 */
using LightLDAP.ActiveDirectory;
using LightLDAP.DataSource;

using System;
using System.Collections.Specialized;
using System.DirectoryServices;

namespace LightLDAP
{
    using System.DirectoryServices.Protocols;
    using Utility;

    /// <summary>
    /// Being a struct, the settings are copied on assignment, so initializing a copy leaves the
    /// original unfilled.
    /// </summary>
    public struct MembershipProviderSettings
    {
        internal void InitializeHidden(IAdMembershipProvider provider, bool isInnerFailed)
        {
            Type hiddenType = provider.HiddenSettingsInType;

            directoryInfo = ReflectionUtil.GetField<object>(hiddenType, "directoryInfo", provider);

            Type type = directoryInfo.GetType();

            // When the inner setup failed, the provider is marked initialized and given a new
            // LdapConnection built by directoryInfo's CreateNewLdapConnection with the provider's
            // authTypeForValidation.
            if (isInnerFailed)
            {
                ReflectionUtil.SetField(hiddenType, "initialized", provider, true);
                var connection = ReflectionUtil.ExecuteMethod<LdapConnection>(type, "CreateNewLdapConnection", directoryInfo, ReflectionUtil.GetField<AuthType>(hiddenType, "authTypeForValidation", provider));
                ReflectionUtil.SetField(hiddenType, "connection", provider, connection);
            }

            // Length limits and the UPN flag come from the provider's hidden type.
            MaxEmailLength = ReflectionUtil.GetField<int>(hiddenType, "maxEmailLength", provider);
            MaxCommentLength = ReflectionUtil.GetField<int>(hiddenType, "maxCommentLength", provider);
            MaxUsernameLength = ReflectionUtil.GetField<int>(hiddenType, "maxUsernameLength", provider);
            UserNameIsUpn = ReflectionUtil.GetField<bool>(hiddenType, "usernameIsUPN", provider);


            // The directory-level values are read from directoryInfo's own runtime type, not from
            // the provider.
            DirectoryType = ReflectionUtil.GetField<int>(type, "directoryType", directoryInfo);
            AdLockoutDuration = ReflectionUtil.GetField<TimeSpan>(type, "adLockoutDuration", directoryInfo);
            ClientSearchTimeout = ReflectionUtil.GetField<int>(type, "clientSearchTimeout", directoryInfo);
            ServerSearchTimeout = ReflectionUtil.GetField<int>(type, "serverSearchTimeout", directoryInfo);

            // containerDn must be read before GetADsPath, which takes it as its argument.
            containerDn = ReflectionUtil.GetField<string>(type, "containerDN", directoryInfo);
            AuthType = ReflectionUtil.GetField<AuthenticationTypes>(type, "authenticationType", directoryInfo);

            AdsPath = ReflectionUtil.ExecuteMethod<string>(type, "GetADsPath", directoryInfo, containerDn);
            UserName = ReflectionUtil.ExecuteMethod<string>(type, "GetUsername", directoryInfo);
            Password = ReflectionUtil.ExecuteMethod<string>(type, "GetPassword", directoryInfo);

            // Root wraps a new System.DirectoryServices.DirectoryEntry built from the path and
            // credentials fetched just above, so it must come last.
            Root = new ActiveDirectory.DirectoryEntry(new global::System.DirectoryServices.DirectoryEntry(AdsPath, UserName, Password, AuthType));
        }

        public string containerDn { get; set; }
        public object directoryInfo { get; set; }
        internal void Initialize(NameValueCollection config)
        {
            // Missing keys fall back to userPrincipalName and mail; the password-answer attribute
            // maps stay null when absent.
            AttributeMapUsername = config["attributeMapUsername"] ?? "userPrincipalName";
            AttributeMapEmail = config["attributeMapEmail"] ?? "mail";
            AttributeMapPasswordQuestion = config["attributeMapPasswordQuestion"];
            AttributeMapFailedPasswordAnswerLockoutTime = config["attributeMapFailedPasswordAnswerLockoutTime"];
            AttributeMapFailedPasswordAnswerCount = config["attributeMapFailedPasswordAnswerCount"];
            AttributeMapFailedPasswordAnswerTime = config["attributeMapFailedPasswordAnswerTime"];
            // Search methods are off unless the config enables them; the answer lockout duration
            // defaults to 30.
            EnableSearchMethods = StringUtil.GetBool(config["enableSearchMethods"], false);
            PasswordAnswerAttemptLockoutDuration = StringUtil.GetIntValue(config["passwordAnswerAttemptLockoutDuration"], 30, false, 0);
            Int32 serverPageTimeLimit = -1;
            Int32.TryParse(config["serverPageTimeLimit"], out serverPageTimeLimit);
            ServerPageTimeLimit = serverPageTimeLimit;
            ApplicationName = config["applicationName"];

            // Initialize generic, non ActiveDirectoryMembershipProvider class related settings
            DefaultLastLockoutDate = new DateTime(1754, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Notification defaults to on when the key is missing.
            UseNotification = StringUtil.GetBool(config["useNotification"], true);
        }

        /// <summary>
        /// Private setters mean only Initialize and InitializeHidden fill these values.
        /// </summary>
        public Boolean EnableSearchMethods { get; private set; }
        public Boolean UseNotification { get; private set; }
        public DateTime DefaultLastLockoutDate { get; private set; }
        public String ApplicationName { get; private set; }
        public Int32 ServerPageTimeLimit { get; private set; }
        public String AttributeMapFailedPasswordAnswerTime { get; private set; }
        public String AttributeMapFailedPasswordAnswerCount { get; private set; }
        public String AttributeMapFailedPasswordAnswerLockoutTime { get; private set; }
        public String AttributeMapPasswordQuestion { get; private set; }
        public String AttributeMapEmail { get; private set; }
        public String AttributeMapUsername { get; private set; }
        public Int32 MaxEmailLength { get; private set; }
        public Int32 MaxCommentLength { get; private set; }
        public Int32 MaxUsernameLength { get; private set; }
        public Int32 ServerSearchTimeout { get; private set; }
        public Int32 ClientSearchTimeout { get; private set; }
        public TimeSpan AdLockoutDuration { get; private set; }
        public int DirectoryType { get; private set; }
        public IDirectoryEntry Root { get; private set; }
        public PartialDataSource Source { get; private set; }
        public bool UserNameIsUpn { get; private set; }
        public AuthenticationTypes AuthType { get; private set; }
        public String AdsPath { get; private set; }
        public String UserName { get; private set; }
        public String Password { get; private set; }
        public int PasswordAnswerAttemptLockoutDuration { get; private set; }
    }
}
