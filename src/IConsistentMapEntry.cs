namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// A value entry tied to a channel of the module, with an optional style.
  /// </summary>
  public interface IConsistentMapEntry : IConsistentValue
  {
    /// <summary>
    /// Channel (index) of the card-module
    /// </summary>
    string Channel { get; }

    /// <summary>
    /// Style type (if necessary)
    /// </summary>
    string Style { get; }

    /// <summary>
    /// If this entry is generated at a runtime
    /// </summary>
    bool AutoGenerate { get; }
  }
}
