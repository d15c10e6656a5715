/*
 * Two parameter access levels with fixed values, zero and one.
 */
using System.Resources;
using Messages = torneTec.HostCoreServer.HWSystem.Plugin.Messages;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  public enum ParameterAccessibility
  {
    Readable = 0,
    ReadWritable = 1
  }
}
