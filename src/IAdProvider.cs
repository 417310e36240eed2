namespace LightLDAP
{
  using System.DirectoryServices;

  using LightLDAP.ActiveDirectory;

  /// <summary>
  /// Gives directory searchers and entries bound to the provider's directory.
  /// </summary>
  public interface IAdProvider
  {
    IDirectorySearcher GetAdSearcher();

    IDirectoryEntry GetDirectoryEntry(string connectionString, string user, string password, AuthenticationTypes types);
  }
}
