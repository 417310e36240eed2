/*
 * Sitecore custom cache that maps a SecurityIdentifier to a role name. Unlike the other caches, it
 * uses the given name without a prefix. Each entry's size is charged as the role name's UTF-16
 * byte count.
 */
using Sitecore.Caching;
using Sitecore.Diagnostics;

using System.Security.Principal;
using System.Text;

namespace LightLDAP.Caching
{
    public class RolesCache : CustomCache
    {
        public RolesCache(string name, long maxSize)
            : base(name, maxSize)
        { }

        public string GetObject(SecurityIdentifier key)
        {
            Assert.ArgumentNotNull(key, "key");
            if (Enabled)
                return InnerCache[key] as string;

            return null;
        }

        public bool Contains(SecurityIdentifier key)
        {
            Assert.ArgumentNotNull(key, "key");

            // Contains goes through GetObject, so a disabled cache reports false for every SID.
            return GetObject(key) != null;
        }

        public void SetObject(SecurityIdentifier key, string roleName)
        {
            Assert.ArgumentNotNull(key, "key");
            Assert.ArgumentNotNull(roleName, "roleName");

            // Encoding.Unicode counts two bytes per UTF-16 char, so "Editors" is charged 14 bytes.
            base.SetObject(key, roleName, Encoding.Unicode.GetByteCount(roleName));
        }

        public void Remove(SecurityIdentifier key)
        {
            Assert.ArgumentNotNull(key, "key");

            base.Remove(key);
        }
    }
}
