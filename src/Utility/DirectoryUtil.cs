using System;
using System.Collections.Generic;
using System.DirectoryServices;
using LightLDAP.Configurations;
using LightLDAP.Helpers;
using Sitecore.Diagnostics;
using Sitecore.StringExtensions;

namespace LightLDAP.Utility
{
    public class DirectoryUtil
    {
        /// <summary>
        /// Finds all.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static SearchResultCollection FindAll([NotNull] DirectoryEntry root, [NotNull] string filter)
        {
            // An empty attribute list adds nothing to PropertiesToLoad, so the search loads the
            // default attribute set.
            return FindAll(root, filter, new string[0]);
        }

        /// <summary>
        /// Finds all.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static SearchResultCollection FindAll([NotNull] DirectoryEntry root, [NotNull] string filter,
                                                     [NotNull] string[] attributes)
        {
            using (var searcher = new DirectorySearcher(root, filter))
            {
                // A non-zero page size turns on paged searching, so result sets larger than the
                // server's size limit are still returned in full rather than cut off.
                searcher.PageSize = 512;
                foreach (var attribute in attributes)
                {
                    searcher.PropertiesToLoad.Add(attribute);
                }

                return searcher.FindAll();
            }
        }

        /// <summary>
        /// Finds the one.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static SearchResult FindOne([NotNull] DirectoryEntry root, [NotNull] string filter)
        {
            return FindOne(root, filter, new string[0]);
        }

        /// <summary>
        /// Finds the one entry.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static DirectoryEntry FindOneEntry([NotNull] DirectoryEntry root, [NotNull] string filter)
        {
            return FindOneEntry(root, filter, SearchScope.Subtree);
        }

        /// <summary>
        /// Finds the one entry.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="scope">The scope.</param>
        /// <returns></returns>
        public static DirectoryEntry FindOneEntry([NotNull] DirectoryEntry root, [NotNull] string filter,
                                                  SearchScope scope)
        {
            var result = FindOne(root, filter, new string[0], scope);
            if (result == null)
            {
                return null;
            }

            // Binds a DirectoryEntry for the found object. A null result, meaning no match, is
            // passed back as null.
            return result.GetDirectoryEntry();
        }

        /// <summary>
        /// Finds the one.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static SearchResult FindOne([NotNull] DirectoryEntry root, [NotNull] string filter,
                                           [NotNull] string[] attributes)
        {
            return FindOne(root, filter, attributes, SearchScope.Subtree);
        }

        /// <summary>
        /// Finds the one.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="attributes">The attributes.</param>
        /// <param name="scope">The scope.</param>
        /// <returns></returns>
        public static SearchResult FindOne([NotNull] DirectoryEntry root, [NotNull] string filter,
                                           [NotNull] string[] attributes, SearchScope scope)
        {
            using (var searcher = new DirectorySearcher(root, filter))
            {
                // Only the FindOne overloads take a scope. The shorter overloads pass Subtree,
                // which searches root and every level below it.
                searcher.SearchScope = scope;
                foreach (var attribute in attributes)
                {
                    searcher.PropertiesToLoad.Add(attribute);
                }

                return searcher.FindOne();
            }
        }

        /// <summary>
        /// Finds the large attribute range.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="attribute">The attribute.</param>
        public static IEnumerable<object> FindLargeAttributeRange(DirectoryEntry root, string filter, string attribute)
        {
            var output = new List<object>();
            var start = 0;
            var end = Settings.MaxValueRange - 1;
            object[] values = null;

            do
            {
                // Asks for one slice of a multi-valued attribute, e.g. "member;range=0-1499" when
                // Settings.MaxValueRange is 1500. The server caps how many values a single read
                // returns.
                var range = "{0};range={1}-{2}".FormatWith(attribute, start, end);
                var searchResult = FindOne(root, filter, new[] { range });
                if (searchResult == null)
                {
                    // A missing entry returns null even on a later pass, so values already
                    // gathered in output are dropped.
                    return null;
                }

                // On the last slice the server names the attribute with an open end, e.g.
                // "member;range=3000-*". That is why this name is tried before the exact requested
                // range; a non-empty match means nothing is left to fetch.
                var endRange = "{0};range={1}-*".FormatWith(attribute, start);
                values = DataHelper.GetValues(new ActiveDirectory.SearchResult(searchResult), endRange);
                if (values.Length > 0)
                {
                    output.AddRange(values);
                    return output;
                }

                values = DataHelper.GetValues(new ActiveDirectory.SearchResult(searchResult), range);
                output.AddRange(values);

                // Both bounds move by the same step, so end - start stays MaxValueRange - 1. For
                // example, 0-1499 becomes 1500-2999.
                end = end + Settings.MaxValueRange;
                start = start + Settings.MaxValueRange;
            }
            while (values.Length - 1 == end - start);

            return output;
        }

        /// <summary>
        /// Finds all.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public static SearchResultCollection SafeFindAll([NotNull] DirectoryEntry root, [NotNull] string filter)
        {
            return SafeFindAll(root, filter, new string[0]);
        }

        /// <summary>
        /// Finds all.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static SearchResultCollection SafeFindAll([NotNull] DirectoryEntry root, [NotNull] string filter,
                                                         [NotNull] string[] attributes)
        {
            SearchResultCollection search = null;

            try
            {
                // Only InvalidOperationException and NotSupportedException are caught here. They
                // are logged and the method returns null, so callers must check for null. Any
                // other exception still reaches the caller.
                search = FindAll(root, filter, attributes);
            }
            catch (InvalidOperationException ex)
            {
                Log.Error("Can't get the direct members", ex, new object());
            }
            catch (NotSupportedException ex)
            {
                Log.Error("Can't search the specified directory", ex, new object());
            }

            return search;
        }

        /// <summary>
        /// Gets the groups AM account name by DN.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="dn">The dn.</param>
        /// <returns></returns>
        public static string GetsGroupsAMAccountNameByDN(DirectoryEntry root, string dn)
        {
            // The DN is escaped before it goes into the filter, so characters such as parentheses
            // or asterisks in the DN cannot change the filter's structure.
            var filter = string.Format("(&(objectCategory=group)({0}={1}))", ObjectAttribute.DistinguishedName,
                                       EscapeHelper.EscapeCharacters(dn));
            // Loads only sAMAccountName, which keeps the reply small. Returns null when no group
            // has this DN.
            var result = FindOne(root, filter, new[] { ObjectAttribute.SAMAccountName });
            if (result == null)
            {
                return null;
            }

            return new ActiveDirectory.SearchResult(result).GetString(ObjectAttribute.SAMAccountName);
        }
    }
}
