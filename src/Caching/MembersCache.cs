/*
 * Sitecore custom cache that maps a name to its members, stored as a UniqueList and read back as
 * strings; the "members : " prefix keeps its cache name apart from the memberOf and user caches
 * built from the same name.
 */
using LightLDAP.Data;

using Sitecore.Caching;
using Sitecore.Diagnostics;

using System.Collections.Generic;

namespace LightLDAP.Caching
{
    public class MembersCache : CustomCache
    {
        public MembersCache(string name, long maxSize)
            : base(string.Join(" : ", new string[] { "members", name }), maxSize)
        {
        }
        public IEnumerable<string> GetMembers(string key)
        {
            Assert.ArgumentNotNullOrEmpty(key, "key");

            // A disabled cache returns null rather than throwing, so callers must handle null.
            if (this.Enabled)
            {
                return (IEnumerable<string>)InnerCache[key];
            }

            return null;
        }
        public void SetMembers(string name, UniqueList members)
        {
            Assert.ArgumentNotNull(members, "members");

            base.SetObject(name, members);
        }
    }
}
