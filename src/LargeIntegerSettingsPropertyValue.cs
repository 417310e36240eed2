/*
 * Wraps a settings property value as a one-element parameter array holding a long, treating an
 * empty string as zero, and reports Configurations.Size.LongSize as its size.
 */
namespace LightLDAP
{
  using System.Configuration;

  public class LargeIntegerSettingsPropertyValue : ADSettingsPropertyValue
  {
    public LargeIntegerSettingsPropertyValue(SettingsProperty property)
      : base(property)
    {
    }

    public override object[] ToParamArray()
    {
      if (this.PropertyValue is long)
      {
        return new object[] { this.PropertyValue };
      }
      else if (this.PropertyValue is string && string.IsNullOrEmpty((string)this.PropertyValue))
      {
        return new object[] { 0L };
      }
      else
      {
        // Any other string is parsed, so "42" becomes 42L; text that is not a whole number in
        // range makes long.Parse throw.
        return new object[] { long.Parse((string)this.PropertyValue) };
      }
    }

    public override int Size { get { return Configurations.Size.LongSize; } }
  }
}
