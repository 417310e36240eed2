/*
 * Stores booleans as the strings "1" and "0" and turns them back into a bool when building call
 * parameters.
 */
namespace LightLDAP
{
  using System.Configuration;

  public class BooleanSettingsPropertyValue : ADSettingsPropertyValue
  {
    public BooleanSettingsPropertyValue(SettingsProperty property)
      : base(property)
    {
    }

    public override object[] ToParamArray()
    {
      if (this.PropertyValue is bool)
      {
        return new object[] { this.PropertyValue };
      }
      else
      {
        // Any string other than "1", including "true", yields false.
        return new object[] { (string)PropertyValue == "1" };
      }
    }

    public override object PropertyValue
    {
      get
      {
        return base.PropertyValue;
      }
      set
      {
        // True is stored as "1" and false as "0". Non-bool values are stored unchanged.
        if (value is bool)
        {
          base.PropertyValue = (bool)value ? "1" : "0";
        }
        else
        {
          base.PropertyValue = value;
        }
      }
    }

    public override int Size { get { return Configurations.Size.BoolSize; } }
  }
}
