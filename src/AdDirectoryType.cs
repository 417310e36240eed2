namespace LightLDAP
{
  /// <summary>
  /// Values of the inner provider's directory type.
  /// </summary>
  public static class AdDirectoryType
  {
    public const int Ad = 0;
  }
}
