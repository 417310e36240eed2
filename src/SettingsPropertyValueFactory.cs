/*
 * Chooses the value class for an AD property from its ADType string, so that each supported AD
 * type gets its own conversion into call parameters and its own Size.
 */
namespace LightLDAP
{
  using System.Configuration.Provider;
  using Diagnostic;

  public class SettingsPropertyValueFactory : ISettingsPropertyValueFactory
  {
    /// <summary>
    /// Every call creates a new value object. Because the method is virtual, a subclass can
    /// override it to handle other types.
    /// </summary>
    public virtual ADSettingsPropertyValue GetSettingsPropertyValue(ADSettingsProperty property)
    {
      ADSettingsPropertyValue adValue;

      // Matching is exact and case-sensitive. "unicode string", "boolean", "integer" and "large
      // integer" are the only types handled. Any other value, including a null ADType, reaches the
      // default case and throws ProviderException.
      switch (property.ADType)
      {
        case "unicode string":
          ConditionLog.Debug("SettingsPropertyValueFactory.GetSettingsPropertyValue - returning string value for a property {0} ({1})", property.Name, property.ADName);
          adValue = new StringSettingsPropertyValue(property);
          break;
        case "boolean":
          ConditionLog.Debug("SettingsPropertyValueFactory.GetSettingsPropertyValue - returning boolean value for a property {0} ({1})", property.Name, property.ADName);
          adValue = new BooleanSettingsPropertyValue(property);
          break;
        case "integer":
          ConditionLog.Debug("SettingsPropertyValueFactory.GetSettingsPropertyValue - returning integer value for a property {0} ({1})", property.Name, property.ADName);
          adValue = new IntegerSettingsPropertyValue(property);
          break;
        case "large integer":
          ConditionLog.Debug("SettingsPropertyValueFactory.GetSettingsPropertyValue - returning large integer value for a property {0} ({1})", property.Name, property.ADName);
          adValue = new LargeIntegerSettingsPropertyValue(property);
          break;
        default:
          throw new ProviderException("Unknown native type");
      }

      return adValue;
    }
  }
}
