/*
 * Wraps a configuration SettingsProperty and parses its CustomProviderData attribute, a
 * pipe-separated string whose first segment must be "ad", into an AD type and an AD attribute
 * name. The constructor asserts that this attribute is present, so callers can use the static
 * IsADProperty check on a plain property before wrapping it. Size is read from a value object that
 * the configured settings property value instance builds for this property.
 */
namespace LightLDAP
{
  using System;
  using System.Configuration;
  using Diagnostic;
  using Sitecore.Diagnostics;

  public class ADSettingsProperty : SettingsProperty
  {
    public ADSettingsProperty(SettingsProperty property)
      : base(property)
    {
      ConditionLog.Debug("ADSettingsProperty.ctor - creating AD property {0}", property.Name);
      this.SetADSpecificFields(this.Attributes["CustomProviderData"] as string);
    }

    private void SetADSpecificFields(string customData)
    {
      Assert.IsNotNullOrEmpty(customData, "The CustomProviderData is not set for this AD property");

      // For "ad|boolean|isActive" this gives ADType "boolean" and ADName "isActive". For "ad"
      // alone, ADType falls back to "unicode string" and ADName to the property's own Name. A
      // first segment other than "ad" leaves both null.
      var splittedData = customData.Split('|');
      if (splittedData.Length > 0 && splittedData[0] == "ad")
      {
        this.ADType = splittedData.Length > 1 ? splittedData[1] : "unicode string";
        ConditionLog.Debug("ADSettingsProperty.SetADSpecificFields - adType is set to {0}", ADType);
        this.ADName = splittedData.Length > 2 ? splittedData[2] : this.Name;
        ConditionLog.Debug("ADSettingsProperty.SetADSpecificFields - adName is set to {0}", ADName);
      }
    }

    public string ADType { get; private set; }

    public string ADName { get; private set; }

    public static bool IsADProperty(SettingsProperty property)
    {
      return IsADProperty(property, "ad");
    }

    /// <summary>
    /// Only an exact match on the first pipe segment counts, so "AD|boolean" is not recognised.
    /// </summary>
    private static bool IsADProperty(SettingsProperty property, string providerName)
    {
      var customData = property.Attributes["CustomProviderData"] as string;

      if (string.IsNullOrEmpty(customData))
      {
        ConditionLog.Debug("ADSettingsProperty.IsADProperty - {0} is not AD property", property.Name);
        return false;
      }

      var splittedData = customData.Split('|');
      if (splittedData.Length > 0 && splittedData[0] == providerName)
      {
        ConditionLog.Debug("ADSettingsProperty.IsADProperty - {0} is AD property", property.Name);
        return true;
      }

      ConditionLog.Debug("ADSettingsProperty.IsADProperty - {0} is not AD property", property.Name);
      return false;
    }

    public int Size
    {
      get
      {
        // Each read asks the configured instance for a value object for this property and returns
        // that object's Size.
        return LightLDAP.Configurations.Settings.SettingsPropertyValueInstance.GetSettingsPropertyValue(this).Size;
      }
    }
  }
}
