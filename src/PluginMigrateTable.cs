namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// The migrate version stamped on a node, under the given name.
  /// </summary>
  public class NodeMigrateInfo
  {
    public NodeMigrateInfo(int version, string name)
    {
      Version = version;
      Name = name;
    }

    public int Version { get; private set; }

    public string Name { get; private set; }
  }

  /// <summary>
  /// The positional migrate entries: module, channel, two port entries and mounting parameters.
  /// </summary>
  public class PluginMigrateTable
  {
    private readonly NodeMigrateInfo[] entries;

    public PluginMigrateTable(params NodeMigrateInfo[] entries)
    {
      this.entries = entries;
    }

    public NodeMigrateInfo Module
    {
      get { return entries[0]; }
    }

    public NodeMigrateInfo Channel
    {
      get { return entries[1]; }
    }

    public NodeMigrateInfo MountingParameters
    {
      get { return entries[4]; }
    }
  }
}
