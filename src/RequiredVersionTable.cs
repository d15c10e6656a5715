using System.Collections.Generic;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// The plugin version that each module identifier requires.
  /// </summary>
  public static class RequiredVersionTable
  {
    private static readonly Dictionary<string, string> versions = new Dictionary<string, string>
    {
      { "DS1664", "1.0" }
    };

    /// <summary>
    /// The required version, or null for an unknown identifier.
    /// </summary>
    public static string GetVersionInfo(string identifier)
    {
      string version;
      return versions.TryGetValue(identifier, out version) ? version : null;
    }
  }
}
