/*
 * String value of a directory-backed profile property, passed as a single parameter and sized in
 * UTF-16 bytes: "abc" gives 6, and null or a non-string gives 0.
 */
namespace LightLDAP
{
  using System.Configuration;
  using System.Text;

  public class StringSettingsPropertyValue : ADSettingsPropertyValue
  {
    public StringSettingsPropertyValue(SettingsProperty property)
      : base(property)
    {
    }

    public override object[] ToParamArray()
    {
      return new object[] { this.PropertyValue as string };
    }

    public override int Size
    {
      get { return Encoding.Unicode.GetByteCount(this.PropertyValue as string ?? string.Empty); }
    }
  }
}
