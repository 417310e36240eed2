/*
 * Sitecore custom cache that maps a name to that name's parent roles, stored as a UniqueList and
 * read back as strings; the "memberOf : " prefix keeps its cache name apart from the members and
 * user caches built from the same name.
 */
using LightLDAP.Data;

using Sitecore.Caching;
using Sitecore.Diagnostics;

using System.Collections.Generic;

namespace LightLDAP.Caching
{
    public class MemberOfCache : CustomCache
    {
        public MemberOfCache(string name, long maxSize)
            : base(string.Join(" : ", new string[] { "memberOf", name }), maxSize)
        {
        }
        public void SetParentRoles(string name, UniqueList roles)
        {
            Assert.ArgumentNotNull(roles, "roles");

            base.SetObject(name, roles);
        }


        public IEnumerable<string> GetParentRoles(string key)
        {
            Assert.ArgumentNotNullOrEmpty(key, "key");

            // A disabled cache returns null rather than throwing, so callers must handle null.
            if (Enabled)
            {
                return (IEnumerable<string>)InnerCache[key];
            }

            return null;
        }
    }
}
