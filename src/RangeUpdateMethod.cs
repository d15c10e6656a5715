/*
 * Delegate signature for handlers that receive a parameter, its working value, new range and
 * dependencies.
 */
namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  public delegate void RangeUpdateMethod(torneTec.HostCoreServer.IConsistentValue parameter, torneTec.HostCoreServer.IWorkingValue workingParameter, torneTec.HostCoreServer.IRange newRange, object[] dependencies);
}
