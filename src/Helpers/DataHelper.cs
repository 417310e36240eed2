/*
 * Reads typed values from directory results: ISearchResult extensions, protocol-level
 * SearchResultEntry attributes and IDirectoryEntry properties. Most readers take the first value
 * of a property and, per the riseExceptionIfNull flag, either throw ProviderException when it is
 * missing or return null. Typed getters then cast that value, so a different stored type fails
 * with a cast error.
 */
using System;
using System.Configuration.Provider;
using System.DirectoryServices.Protocols;
using LightLDAP.ActiveDirectory;
using Sitecore.StringExtensions;

namespace LightLDAP.Helpers
{
  public static class DataHelper
  {
    public static object GetPropertyValue(ISearchResult res, string propertyName, bool riseExceptionIfNull)
    {
      IResultPropertyValueCollection collection = GetCollection(res, propertyName, riseExceptionIfNull);
      // An empty collection is treated like a missing one and yields null.
      return (collection != null && collection.Count != 0) ? collection[0] : null;
    }

    /// <summary>
    /// A null or empty property name returns null without reading res; a missing property throws
    /// only when the flag is set, otherwise null comes back.
    /// </summary>
    public static IResultPropertyValueCollection GetCollection(ISearchResult res, string propertyName, bool riseExceptionIfNull)
    {
      if (!string.IsNullOrEmpty(propertyName))
      {
        IResultPropertyValueCollection result = res.Properties[propertyName];
        if (result == null)
        {
          if (riseExceptionIfNull)
          {
            throw new ProviderException("ADMembership_Property_not_found[property={0}]".FormatWith(propertyName));
          }
        }

        return result;
      }

      return null;
    }

    public static object[] GetValues(ISearchResult res, string propertyName)
    {
      // With the flag fixed to true a missing property throws, so the empty array is returned only
      // for an empty property name.
      IResultPropertyValueCollection collection = GetCollection(res, propertyName, true);
      if (collection != null)
      {
        var result = new object[collection.Count];
        collection.CopyTo(result, 0);
        return result;
      }

      return new object[0];
    }

    public static string[] GetStrings(this ISearchResult res, string propertyName)
    {
      IResultPropertyValueCollection collection = GetCollection(res, propertyName, true);
      if (collection != null)
      {
        var result = new string[collection.Count];
        collection.CopyTo(result, 0);
        return result;
      }

      return new string[0];
    }

    public static string GetString(this ISearchResult res, string propertyName, bool riseExceptionIfNull)
    {
      return (string)GetPropertyValue(res, propertyName, riseExceptionIfNull);
    }

    public static string GetString(this ISearchResult res, string propertyName)
    {
      return GetString(res, propertyName, true);
    }

    public static DateTime GetDateTimeUtc(this ISearchResult res, string propertyName)
    {
      // A missing property throws; a stored zero becomes the start of the file-time epoch in UTC,
      // not DateTime.MinValue as in GetDateTimeLong.
      return DateTime.FromFileTimeUtc(GetLong(res, propertyName));
    }

    public static DateTime GetDateTime(this ISearchResult res, string propertyName)
    {
      object value = GetPropertyValue(res, propertyName);
      return (DateTime)value;
    }

    public static DateTime GetDateTimeLong(this ISearchResult res, string propertyName, bool riseExceptionIfNull)
    {
      // With the flag false a missing property reads as 0 here, so the result is
      // DateTime.MinValue.
      long date = GetLong(res, propertyName, riseExceptionIfNull);
      // Zero maps to DateTime.MinValue; any other value is read as a Windows file time, in UTC.
      return date == 0 ? DateTime.MinValue : DateTime.FromFileTimeUtc(date);
    }

    public static DateTime GetDateTimeLong(this ISearchResult res, string propertyName)
    {
      return GetDateTimeLong(res, propertyName, true);
    }

    public static bool GetBool(this ISearchResult res, string propertyName)
    {
      // An empty property yields null, and unboxing null to bool throws NullReferenceException.
      return (bool)GetPropertyValue(res, propertyName);
    }

    public static int GetInt(this ISearchResult res, string propertyName)
    {
      // Unboxing needs the exact stored type, so a stored long fails here with
      // InvalidCastException even when its number would fit.
      return (int)GetPropertyValue(res, propertyName);
    }

    public static long GetLong(ISearchResult res, string propertyName)
    {
      return GetLong(res, propertyName, true);
    }

    private static long GetLong(ISearchResult res, string propertyName, bool riseExceptionIfNull)
    {
      object value = GetPropertyValue(res, propertyName, riseExceptionIfNull);
      // Null, from a missing property with the flag off or from an empty collection, reads as 0.
      return value == null ? 0 : (long)value;
    }

    public static object GetPropertyValue(this ISearchResult res, string propertyName)
    {
      return GetPropertyValue(res, propertyName, true);
    }

    public static object GetDirectoryAttributeValue(SearchResultEntry res, string propertyName)
    {
      return GetDirectoryAttributeValue(res, propertyName, true);
    }

    public  static object GetDirectoryAttributeValue(SearchResultEntry res, string propertyName, bool riseExceptionIfNull)
    {
      // Returns the first raw value of the attribute; a missing attribute throws or gives null
      // according to the flag.
      var collection = res.Attributes[propertyName];
      if (collection == null)
      {
        if (riseExceptionIfNull)
        {
          throw new ProviderException("ADMembership_Property_not_found[property={0}]".FormatWith(propertyName));
        }
      }

      return collection == null ? null : collection[0];
    }

    public static int GetInt(this IDirectoryEntry directoryEntry, string propertyName)
    {
      return (int)GetValue(directoryEntry, propertyName);
    }

    public static object GetValue(IDirectoryEntry directoryEntry, string propertyName)
    {
      if (directoryEntry.Properties[propertyName].Count != 0)
      {
        return directoryEntry.Properties[propertyName].Value;
      }

      // With no values, the error names the object by distinguishedName when it has one, otherwise
      // only the property.
      if (directoryEntry.Properties["distinguishedName"].Count != 0)
      {
        throw new ProviderException("ADMembership_Property_not_found_on_object[property={0}, name={1}]".FormatWith(propertyName, directoryEntry.Properties["distinguishedName"].Value)); 
      }

      throw new ProviderException("ADMembership_Property_not_found[property={0}]".FormatWith(propertyName));
    }

  }
}
