// Stand-in for the host CMS kernel's cache: stores values with their sizes and drops the oldest
// entries while the total is past the cache's maximum size.
namespace Sitecore.Caching
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  public delegate void DataLengthChangedDelegate(ICacheable cacheable);

  public interface ICacheable
  {
    event DataLengthChangedDelegate DataLengthChanged;

    bool Cacheable { get; set; }

    bool Immutable { get; }

    long GetDataLength();
  }

  public class CustomCache
  {
    private readonly long maxSize;

    private readonly Hashtable values = new Hashtable();

    private readonly List<KeyValuePair<object, long>> sizes = new List<KeyValuePair<object, long>>();

    public CustomCache(string name, long maxSize)
    {
      this.maxSize = maxSize;
    }

    public bool Enabled
    {
      get { return this.maxSize > 0; }
    }

    protected Hashtable InnerCache
    {
      get { return this.values; }
    }

    public void SetObject(object key, ICacheable value)
    {
      this.SetObject(key, value, value.GetDataLength());
    }

    public void SetObject(object key, object value, long size)
    {
      lock (this.values)
      {
        this.Remove(key);
        this.values[key] = value;
        this.sizes.Add(new KeyValuePair<object, long>(key, size));
        while (this.sizes.Sum(s => s.Value) > this.maxSize)
        {
          this.Remove(this.sizes[0].Key);
        }
      }
    }

    public void Remove(object key)
    {
      lock (this.values)
      {
        this.values.Remove(key);
        this.sizes.RemoveAll(s => s.Key.Equals(key));
      }
    }

    public void RemoveKeysContaining(string value)
    {
      lock (this.values)
      {
        foreach (var key in this.values.Keys.Cast<object>().Where(k => k.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0).ToArray())
        {
          this.Remove(key);
        }
      }
    }

    public void Clear()
    {
      lock (this.values)
      {
        this.values.Clear();
        this.sizes.Clear();
      }
    }
  }
}
