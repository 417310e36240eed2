namespace LightLDAP
{
  using System.Configuration;

  /// <summary>
  /// Value of a profile property kept in a directory attribute, converted for that attribute's type.
  /// </summary>
  public abstract class ADSettingsPropertyValue : SettingsPropertyValue
  {
    protected ADSettingsPropertyValue(SettingsProperty property)
      : base(property)
    {
    }

    public new virtual object PropertyValue
    {
      get { return base.PropertyValue; }
      set { base.PropertyValue = value; }
    }

    /// <summary>
    /// Size of the value in bytes.
    /// </summary>
    public abstract int Size { get; }

    /// <summary>
    /// The value as the directory attribute takes it.
    /// </summary>
    public abstract object[] ToParamArray();
  }
}
