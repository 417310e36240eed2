/*
 * Holds one shared table from .NET types to AD type names, created lazily on first use of Mapper,
 * which the private constructor makes the only way to reach it.
 */
namespace LightLDAP
{
  using System;
  using System.Collections.Generic;

  public class ADTypeMapper
  {
    private static ADTypeMapper mapper = null;

    private Dictionary<Type, string> typeMapper;

    public static ADTypeMapper Mapper
    {
      get
      {
        if (mapper == null)
        {
          mapper = new ADTypeMapper();
        }

        return mapper;
      }
    }

    private ADTypeMapper()
    {
      this.typeMapper = new Dictionary<Type, string>();
    }

    /// <summary>
    /// A type that is already mapped keeps its first mapping, so remove it before adding a new one.
    /// </summary>
    public void AddMapping(Type netType, string adType)
    {
      if (!this.typeMapper.ContainsKey(netType))
      {
        this.typeMapper.Add(netType, adType);
      }
    }

    public void RemoveMapping(Type netType)
    {
      if (this.typeMapper.ContainsKey(netType))
      {
        typeMapper.Remove(netType);
      }
    }

    public void Clear()
    {
      this.typeMapper.Clear();
    }

    /// <summary>
    /// Indexing an unmapped type throws KeyNotFoundException.
    /// </summary>
    public string this[Type netType] => this.typeMapper[netType];
  }
}
