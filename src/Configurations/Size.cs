/*
 * Byte counts that UserDefinition adds into its estimated cache size.
 */
namespace LightLDAP.Configurations
{
  public class Size
  {
    public static readonly int BoolSize = 1;

    public static readonly int DateTimeSize = 8;

    public static readonly int LongSize = 8;

    public static readonly int SecurityIdentifierSize = 28;
  }
}
