using System.Linq;
using Xunit;

// The data-file test redirects standard output, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.HostCoreServer.HWSystem.Plugin.Tests
{
  /// <summary>
  /// Does the host's part for the tests: a module block with its variant and the plugin on it.
  /// </summary>
  internal static class Host
  {
    public static ModuleBlock CreateModule(uint variant, uint slot = 1, bool singleUnit = false)
    {
      ModuleBlock moduleBlock = new ModuleBlock(new ModulePosition { Variant = variant, Slot = slot, IsSingleUnit = singleUnit });
      moduleBlock.Properties.Add(new ConsistentValue("Variant", "", true, true, variant, null));
      return moduleBlock;
    }

    public static ModuleBlock InitModule(IHWModulePlugin plugin, uint variant = 1)
    {
      ModuleBlock moduleBlock = CreateModule(variant);
      plugin.InitConfigElement(moduleBlock);
      return moduleBlock;
    }

    public static IConsistentValue Get(IConsistentNode node, string path)
    {
      IConsistentValue value;
      Assert.True(node.TryGetValue(path, out value), path);
      return value;
    }

    public static byte[] Block(RapidProMemoryBlock[] memory, uint address)
    {
      return memory.Single(block => block.Location.Address == address).Data;
    }
  }
}
