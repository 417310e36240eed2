/*
 * Turns a configured custom LDAP filter into a template with a "{0}" slot and places each search
 * request in that slot; an empty custom filter leaves requests unchanged.
 */
namespace LightLDAP.ActiveDirectory
{
  using Sitecore.StringExtensions;
  using System;

  internal class FilterProvider : IFilterProvider
  {
    public FilterProvider(string customFilter)
    {
      CustomFilter = GetFormatedCustomFilter(customFilter);
    }

    public string CustomFilter { get; private set; }

    public string ApplyTo(string request)
    {
      if (!string.IsNullOrEmpty(CustomFilter))
      {
        return CustomFilter.FormatWith(request);
      }

      return request;
    }

    /// <summary>
    /// Example: "objectClass=user" becomes "&amp;(objectClass=user)", then
    /// "(&amp;(objectClass=user))", then "(&amp;{0}(objectClass=user))"; a filter starting with "|"
    /// or "&amp;" is only parenthesized, so "|(a)(b)" gives "(|{0}(a)(b))".
    /// </summary>
    private string GetFormatedCustomFilter(string filter)
    {
      string result = filter;
      if (!string.IsNullOrEmpty(result))
      {
        if (result.StartsWith("("))
        {
          result = string.Join(string.Empty, new[] { "&", result });
        }
        else if (!result.StartsWith("|") && !result.StartsWith("&"))
        {
          result = string.Join(string.Empty, new[] { "&", "(", result, ")" });
        }

        result = string.Join(string.Empty, new[] { "(", result, ")" });
        result = result.Insert(2, "{0}");
      }

      return result;
    }

  }
}
