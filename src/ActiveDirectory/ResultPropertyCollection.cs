/*
 * Adapts a System.DirectoryServices result property collection to IResultPropertyCollection. Each
 * read of the indexer wraps the named values in a new private adapter that forwards Count,
 * indexing and CopyTo.
 */
using System;
using System.Collections;

namespace LightLDAP.ActiveDirectory
{
  /// <summary>
  /// Adapter over the properties of a System.DirectoryServices search result.
  /// </summary>
  public class ResultPropertyCollection : IResultPropertyCollection
  {
    private readonly System.DirectoryServices.ResultPropertyCollection properties;

    internal ResultPropertyCollection(System.DirectoryServices.ResultPropertyCollection properties)
    {
      this.properties = properties;
    }

    public IResultPropertyValueCollection this[string name]
    {
      // Builds a new wrapper on every read; Contains tells whether the name is present before
      // indexing.
      get { return new ResultPropertyValueCollection(properties[name]); }
    }

    public bool Contains(string propertyName)
    {
      return properties.Contains(propertyName);
    }

    private class ResultPropertyValueCollection : IResultPropertyValueCollection
    {
      private readonly System.DirectoryServices.ResultPropertyValueCollection values;

      public ResultPropertyValueCollection(System.DirectoryServices.ResultPropertyValueCollection values)
      {
        this.values = values;
      }

      public int Count
      {
        get { return values.Count; }
      }

      public object this[int index]
      {
        get { return values[index]; }
      }

      /// <summary>
      /// Goes through ICollection so CopyTo can take an untyped Array.
      /// </summary>
      public void CopyTo(Array array, int index)
      {
        ((ICollection)values).CopyTo(array, index);
      }
    }
  }
}
