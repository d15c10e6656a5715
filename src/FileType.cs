/*
 * Enumerates two file kinds: a configuration file and an in/out circuit file.
 */
namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  public enum FileType { Configuration, InOutCircuit };
}
