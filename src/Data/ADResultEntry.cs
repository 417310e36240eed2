/*
 * Read-only wrappers over an LDAP SearchResultEntry. CustomResultEntry holds the non-null entry
 * and exposes its DN and attributes. ADResultEntry adds typed access through DataHelper: the OU
 * path and its lowercase form, both computed once and kept, the deletion flag, attribute lookup by
 * name, and the USN counters as longs.
 */
using LightLDAP.Configurations;
using LightLDAP.Helpers;
using LightLDAP.Utility;
using Sitecore.Diagnostics;
using System.DirectoryServices.Protocols;
using System.Linq;

namespace LightLDAP.Data
{
    public abstract class CustomResultEntry
    {
        private SearchResultEntry entry;
        protected CustomResultEntry(SearchResultEntry entry)
        {
            Assert.ArgumentNotNull(entry, "entry");
            this.entry = entry;
        }

        public string DistinguishedName { get { return entry.DistinguishedName; } }
        public SearchResultAttributeCollection Attributes { get { return entry.Attributes; } }
        public SearchResultEntry InnerEntry
        {
            get { return entry; }
        }
    }
    public class ADResultEntry : CustomResultEntry
    {
        private string fullOUPath;
        private string loweredFullOUPath;
        public ADResultEntry(SearchResultEntry entry)
            : base(entry)
        { }

        public string FullOUPath
        {
            get
            {
                // The value is cached on first read. An empty result is never treated as cached,
                // so it is recomputed on each access.
                if (string.IsNullOrEmpty(this.fullOUPath))
                {
                    this.fullOUPath = LDAPPathUtil.GetFullOUName(this.DistinguishedName);
                }
                return this.fullOUPath;
            }
        }

        public bool IsDeleted
        {
            // True only when the attribute is present and its value is exactly "TRUE"; the ordinal
            // string comparison is case-sensitive.
            get { return this.InnerEntry.Attributes.Contains(ObjectAttribute.IsDeleted) && (string)DataHelper.GetDirectoryAttributeValue(this.InnerEntry, ObjectAttribute.IsDeleted) == "TRUE"; }
        }

        public string this[string property]
        {
            get
            {
                Assert.ArgumentNotNullOrEmpty(property, "property");
                return (string)DataHelper.GetDirectoryAttributeValue(this.InnerEntry, property, false);
            }
        }
        public string LastKnowParent
        {
            get { return (string)DataHelper.GetDirectoryAttributeValue(this.InnerEntry, ObjectAttribute.LastKnowParent); }
        }
        public string LoweredFullOUPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.loweredFullOUPath))
                {
                    // ToLower without an argument uses the current culture; the result is kept
                    // like FullOUPath.
                    this.loweredFullOUPath = this.FullOUPath.ToLower();
                }
                return this.loweredFullOUPath;
            }
        }
        public long USNChanged
        {
            get
            {
                string value = (string)DataHelper.GetDirectoryAttributeValue(this.InnerEntry, ObjectAttribute.USNChanged, false);
                // A missing or empty attribute gives 0. Otherwise long.Parse converts the text, so
                // "12345" becomes 12345L and non-numeric text throws FormatException.
                if (string.IsNullOrEmpty(value))
                {
                    return 0L;
                }
                return long.Parse(value);
            }
        }
        public long USNCreated
        {
            get
            {
                // Same rule as USNChanged: missing or empty gives 0, anything else goes through
                // long.Parse.
                string value = (string)DataHelper.GetDirectoryAttributeValue(this.InnerEntry, ObjectAttribute.USNCreated, false);
                if (string.IsNullOrEmpty(value))
                {
                    return 0L;
                }
                return long.Parse(value);
            }
        }
    }
}
