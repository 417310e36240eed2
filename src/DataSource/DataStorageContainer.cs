/*
 * Process-wide registry that hands out one PartialDataSource per server, domain component and
 * user. The first call for a key builds the source, and later calls with the same key get that
 * instance whatever password, map name or notification flag they pass. Lookups first check without
 * the lock, then check again under the lock before creating, so concurrent first calls build only
 * one source.
 */
using LightLDAP.Utility;

using Sitecore.Diagnostics;

using System.Collections;
using System.Collections.Generic;

namespace LightLDAP.DataSource
{
    public class DataStorageContainer
    {
        private static readonly object lockObject = new object();
        private static readonly Hashtable storages = new Hashtable();

        public static PartialDataSource GetPartialSource(string path, string user, string password, string attributeMapName, bool useNotification)
        {
            Assert.ArgumentNotNullOrEmpty(path, "path");

            // The key joins the lowercased server, the DC as given and the lowercased user (null
            // becomes empty) with no separator, so paths that differ only below the DC share one
            // source.
            string key = string.Join("",
                                        new List<string>() {LDAPPathUtil.GetServer(path).ToLower(),
                                                           LDAPPathUtil.GetDC(path),
                                                           (user ?? string.Empty).ToLower()
                                                            }.ToArray());

            // Hashtable allows concurrent readers alongside one writer, so this lock-free check is
            // the fast path.
            if (storages.Contains(key))
            {
                return storages[key] as PartialDataSource;
            }
            lock (lockObject)
            {
                // Checked again under the lock because another thread may have added the key after
                // the first check.
                if (storages.Contains(key))
                {
                    return storages[key] as PartialDataSource;
                }

                PartialDataSource source = new PartialDataSource(path, user, password, attributeMapName, useNotification);

                storages.Add(key, source);

                return source;
            }
        }
    }
}
