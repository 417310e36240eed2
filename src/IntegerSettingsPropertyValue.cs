/*
 * Converts the stored value, whether an int or a numeric string, into a single int call parameter.
 */
namespace LightLDAP
{
  using System.Configuration;

  public class IntegerSettingsPropertyValue : ADSettingsPropertyValue
  {
    public IntegerSettingsPropertyValue(SettingsProperty property) : base(property)
    {
    }

    public override object[] ToParamArray()
    {
      if (this.PropertyValue is int)
      {
        return new object[] { this.PropertyValue };
      }
      else if (this.PropertyValue is string && string.IsNullOrEmpty((string)this.PropertyValue))
      {
        // Only an empty string maps to 0. A null value is not a string here and goes on to
        // int.Parse.
        return new object[] { 0 };
      }
      else
      {
        // A non-numeric string makes int.Parse throw FormatException.
        return new object[] { int.Parse((string)PropertyValue) };
      }
    }

    public override int Size { get { return 4; } }
  }
}
