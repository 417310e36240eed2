namespace LightLDAP.Pipelines.InitializeAdEntry
{
  using System.DirectoryServices;

  using Sitecore.Pipelines;

  /// <summary>
  /// Arguments of the initializeAdUserEntry pipeline: the new user's entry and the provider's root.
  /// </summary>
  public class InitializeAdEntryArgs : PipelineArgs
  {
    public InitializeAdEntryArgs(DirectoryEntry entry, DirectoryEntry root)
    {
      this.Entry = entry;
      this.Root = root;
    }

    public DirectoryEntry Entry { get; private set; }

    public DirectoryEntry Root { get; private set; }
  }
}
