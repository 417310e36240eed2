/*
 * Creates the value object that fits a directory-backed profile property.
 */
namespace LightLDAP
{
  public interface ISettingsPropertyValueFactory
  {
    ADSettingsPropertyValue GetSettingsPropertyValue(ADSettingsProperty property);
  }
}
