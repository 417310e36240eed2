/*
 * Sitecore custom cache that maps a string key to a UserDefinition under the name "user : " plus
 * the given name. Reads return null while the cache is disabled, and stores reject an empty key or
 * a null user.
 */
using LightLDAP.Data;
using Sitecore.Caching;
using Sitecore.Diagnostics;

namespace LightLDAP.Caching
{
    public class UserCache : CustomCache
    {
        public UserCache(string name, long maxSize)
            : base(string.Join(" : ", new string[] { "user", name }), maxSize)
        { }

        public UserDefinition GetObject(string key)
        {
            Assert.ArgumentNotNullOrEmpty(key, "key");

            if (Enabled)
                return (UserDefinition)InnerCache[key];

            return null;
        }

        public bool Contains(string key)
        {
            Assert.ArgumentNotNullOrEmpty(key, "key");

            // Contains goes through GetObject, so a disabled cache reports false for every key.
            return GetObject(key) != null;
        }
        public void SetObject(string key, UserDefinition user)
        {
            Assert.ArgumentNotNullOrEmpty(key, "key");
            Assert.ArgumentNotNull(user, "user");

            base.SetObject(key, user);
        }
    }
}
