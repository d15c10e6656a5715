/*
 * Calls the plugin only through IHWModulePlugin, on modules built by Host, and checks what each
 * call leaves behind. This covers the configuration tree and its defaults, module properties,
 * memory blocks in both directions, monitoring values and mounting parameters. Repeated calls are
 * shown to keep existing values without duplicating nodes or checks. Variants 0 and 2 show which
 * calls yield nothing.
 */
using System.Linq;
using Xunit;

namespace torneTec.HostCoreServer.HWSystem.Plugin.Tests
{
  /// <summary>
  /// The plugin's jobs as the host calls them through IHWModulePlugin.
  /// </summary>
  public class PluginTests
  {
    /// <summary>
    /// xUnit creates one class instance per test, so each test gets a fresh plugin.
    /// </summary>
    private readonly IHWModulePlugin plugin = new DS1664Plugin();

    [Fact]
    public void InitConfigElementBuildsTheConfiguration()
    {
      // Builds variant 1 in slot 3 as a single unit; the slot and the unit flag show up below in
      // the signal inversion entries and the property names.
      ModuleBlock moduleBlock = Host.CreateModule(1, 3, true);
      plugin.InitConfigElement(moduleBlock);
      IConsistentNode configData = moduleBlock.ConfigData;

      Assert.Equal("Dual control", Host.Get(configData, "Configuration\\OperationMode").Value);
      Assert.Equal(65.0, Host.Get(configData, "Configuration\\BoostVoltage").Value);
      Assert.Equal(0.0125, Host.Get(configData, "Configuration\\InjectionPeakTimeout").Value);
      foreach (string channel in new[] { "Channel 1", "Channel 2" })
      {
        IConsistentNode configuration;
        Assert.True(configData.TryGetNode(channel + "\\Configuration", out configuration));
        Assert.Equal(6, configuration.Count());
        // The default mode is Dual control, yet PeakADuration starts editable; ActionTests shows
        // it greyed out only after the OperationMode action runs.
        Assert.False(Host.Get(configuration, "PeakADuration").ReadOnly);
        Assert.Equal(3, configuration.Checks.Count);
        Assert.Equal(1, Host.Get(configData, channel + "\\DefaultChannelMigrate").Value);
        Assert.True(Host.Get(configData, "System Monitoring\\" + channel + "\\OutputCurrent").ReadOnly);
      }
      Assert.Equal(10.0, Host.Get(configData, "Channel 2\\Configuration\\MinOutputPeakCurrent_A").Value);
      Assert.Equal(0.0, Host.Get(configData, "System Monitoring\\ActualTemperature").Value);
      Assert.Equal(1, Host.Get(configData, "DefaultModuleMigrate").Value);
      for (uint pin = 1; pin <= 4; pin++)
      {
        // Each of the four pins carries the module's slot, 3, and its own pin number.
        IConsistentSignalInversionAccess access = (IConsistentSignalInversionAccess)Host.Get(configData, "Signal Inversion\\Pin " + pin);
        Assert.Equal(3u, access.Slot);
        Assert.Equal(pin, access.SlotPinNumber);
      }

      Assert.Equal("Channel 1", Host.Get(moduleBlock.Properties, "Channel_Name_1_Idle").Value);
      // As a single unit the name carries the Unit prefix; it is Digital output 1 in the next
      // test. No SigRearSU_ properties appear.
      Assert.Equal("Unit digital output 1", Host.Get(moduleBlock.Properties, "SigRear_Name_1_DigOut").Value);
      Assert.Equal("Digital output", Host.Get(moduleBlock.Properties, "SigRear_HWT_1_DigOut").Value);
      Assert.DoesNotContain(moduleBlock.Properties, element => element.Name.StartsWith("SigRearSU_"));
    }

    [Fact]
    public void InitConfigElementKeepsWhatIsThereAndSkipsVariantsWithoutData()
    {
      ModuleBlock moduleBlock = Host.InitModule(plugin);
      Assert.Equal("Digital output 1", Host.Get(moduleBlock.Properties, "SigRear_Name_1_DigOut").Value);
      ((IConsistentValueInternal)Host.Get(moduleBlock.ConfigData, "Configuration\\BoostVoltage")).SetValue(70.0);
      // This second call keeps the 70.0 written above instead of restoring 65, and adds no second
      // set of checks, memory blocks or signal-inversion pins.
      plugin.InitConfigElement(moduleBlock);

      Assert.Equal(70.0, Host.Get(moduleBlock.ConfigData, "Configuration\\BoostVoltage").Value);
      Assert.Equal(18, plugin.GetConfigParameterMemory(moduleBlock).Length);
      Assert.Equal(3, Host.Get(moduleBlock.ConfigData, "Channel 1\\Configuration\\PeakADuration").Parent.Checks.Count);
      Assert.Equal(4, ((IConsistentNode)moduleBlock.ConfigData.Single(element => element.Name == "Signal Inversion")).Count());

      // Variant 0 gets no configuration at all, and variant 2 gets no configuration memory.
      Assert.Empty(Host.InitModule(plugin, 0).ConfigData);
      Assert.Empty(plugin.GetConfigParameterMemory(Host.InitModule(plugin, 2)));
    }

    [Fact]
    public void ConfigParametersConvertToModuleMemoryAndBack()
    {
      ModuleBlock moduleBlock = Host.InitModule(plugin);

      RapidProMemoryBlock[] memory = plugin.ConvertConfigParametersToModuleMem(moduleBlock.ConfigData);
      // The fifteen blocks contain none at address 64 or above, so the monitoring addresses 64, 80
      // and 96 are left out.
      Assert.Equal(15, memory.Length);
      Assert.Equal(new byte[] { 0x64, 0x19 }, Host.Block(memory, 2));
      Assert.Equal(new byte[] { 0x04, 0x00 }, Host.Block(memory, 26));
      Assert.DoesNotContain(memory, block => block.Location.Address >= 64);

      // One four-byte block at address 0 spans the one-byte cell at 0 and the BoostVoltage cell at
      // 2, changing OperationMode and BoostVoltage. InjectionPeakTimeout lies outside the block
      // and keeps its 0.0125.
      plugin.ConvertModuleMemToConfigParameters(new[] { new RapidProMemoryBlock(new RapidProMemoryBlockLocation(0), new byte[] { 1, 0, 0x40, 0x1F }) }, moduleBlock.ConfigData);
      Assert.Equal("Single control", Host.Get(moduleBlock.ConfigData, "Configuration\\OperationMode").Value);
      Assert.Equal(80.0, Host.Get(moduleBlock.ConfigData, "Configuration\\BoostVoltage").Value);
      Assert.Equal(0.0125, Host.Get(moduleBlock.ConfigData, "Configuration\\InjectionPeakTimeout").Value);
    }

    [Fact]
    public void GetConfigParameterMemoryListsEveryReadableValueWithZeroCells()
    {
      RapidProMemoryBlock[] memory = plugin.GetConfigParameterMemory(Host.InitModule(plugin));

      // The 18 blocks include the monitoring addresses that conversion leaves out. Each block
      // checked here holds only zeros, sized to its value: one byte at address 0 and two at the
      // others.
      Assert.Equal(18, memory.Length);
      Assert.Equal(new byte[2], Host.Block(memory, 64));
      Assert.Equal(new byte[2], Host.Block(memory, 80));
      Assert.Equal(new byte[2], Host.Block(memory, 96));
      Assert.Equal(new byte[1], Host.Block(memory, 0));
    }

    [Fact]
    public void MeasurementDataTurnsIntoMonitoringValues()
    {
      ModulePosition position = new ModulePosition { Variant = 1 };
      // Ordering the addresses makes the comparison independent of the order the plugin returns
      // them in.
      Assert.Equal(new uint[] { 64, 80, 96 }, plugin.GetMeasurementDataMemory(null, "System Monitoring", position).Select(block => block.Location.Address).OrderBy(address => address));
      Assert.Null(plugin.GetMeasurementDataMemory(null, "Other", position));
      // A non-null channel, or any node name other than System Monitoring, yields null.
      Assert.Null(plugin.GetMeasurementDataMemory(new Channel(), "System Monitoring", position));

      ModuleBlock moduleBlock = Host.InitModule(plugin);
      // Only addresses 64 and 96 are delivered, and the values go through the working node into
      // the consistent data read below.
      plugin.ConvertMeasurementDataToWorkingData(new[]
      {
        new RapidProMemoryBlock(new RapidProMemoryBlockLocation(64), new byte[] { 0x98, 0x01 }),
        new RapidProMemoryBlock(new RapidProMemoryBlockLocation(96), new byte[] { 0x10, 0xF1 })
      }, new WorkingNode(moduleBlock.ConfigData), "System Monitoring");
      Assert.Equal(25.5, Host.Get(moduleBlock.ConfigData, "System Monitoring\\ActualTemperature").Value);
      Assert.Equal(2.72, Host.Get(moduleBlock.ConfigData, "System Monitoring\\Channel 2\\OutputCurrent").Value);
      // Channel 1's OutputCurrent at address 80 got no block, so it keeps its 0.0.
      Assert.Equal(0.0, Host.Get(moduleBlock.ConfigData, "System Monitoring\\Channel 1\\OutputCurrent").Value);
    }

    [Fact]
    public void SetDefaultValuesAddsAndResetsTheMonitoringValues()
    {
      ModulePosition position = new ModulePosition { Variant = 1 };
      ConsistentNode monitoring = new ConsistentNode("System Monitoring");
      // On an empty node SetDefaultValues creates the monitoring values. A second call resets 30.0
      // to 0.0 and still leaves exactly two channel nodes.
      plugin.SetDefaultValues(monitoring, position);
      Assert.Equal(0.0, Host.Get(monitoring, "Channel 2\\OutputCurrent").Value);

      ((IConsistentValueInternal)Host.Get(monitoring, "ActualTemperature")).SetValue(30.0);
      plugin.SetDefaultValues(monitoring, position);
      Assert.Equal(0.0, Host.Get(monitoring, "ActualTemperature").Value);
      Assert.Equal(2, monitoring.Count(element => element.Name.StartsWith("Channel")));
    }

    [Fact]
    public void MountingParametersComeFromAndGoToModuleMemory()
    {
      ModuleBlock moduleBlock = Host.CreateModule(1);
      // Variant 1 gets two mounting blocks, and variant 0 gets null.
      Assert.Equal(2, plugin.GetMountingParameterMemory(moduleBlock.Properties).Length);
      Assert.Null(plugin.GetMountingParameterMemory(Host.CreateModule(0).Properties));

      // From one four-byte block at address 0, the plugin builds the Mounting Parameters node
      // under Properties, with limits of 90 and 80 and a migrate value of 1.
      plugin.InitMountingParameters(new[] { new RapidProMemoryBlock(new RapidProMemoryBlockLocation(0), new byte[] { 0x28, 0x23, 0x00, 0x05 }) }, moduleBlock.Properties);
      IConsistentNode mounting;
      Assert.True(moduleBlock.Properties.TryGetNode("Mounting Parameters", out mounting));
      Assert.Equal(90.0, Host.Get(mounting, "BoostVoltageLimit").Value);
      Assert.Equal(80.0, Host.Get(mounting, "TemperatureLimit").Value);
      Assert.Equal(1, Host.Get(mounting, "DefaultMountingMigrate").Value);

      RapidProMemoryBlock block = Assert.Single(plugin.ConvertMountingParametersToModuleMem(mounting));
      Assert.Equal(0u, block.Location.Address);
      // Only the first two bytes, 0x28 0x23, come back, as a single block at address 0.
      Assert.Equal(new byte[] { 0x28, 0x23 }, block.Data);
    }

    [Fact]
    public void RequiredVersionAndTheCallsWithNothingToDo()
    {
      Assert.Equal("1.0", plugin.RequiredVersion);
      // These calls return null even when given null or empty arguments.
      Assert.Null(plugin.InitHWModule(null, new HWModuleInitParameter()));
      Assert.Null(plugin.GetMeasurementActionMemory(null, "System Monitoring", new ModulePosition()));
      Assert.Null(plugin.UpdateMeasurementActionMemory(null, new RapidProMemoryBlock[0], "System Monitoring", true, new ModulePosition()));
    }

    /// <summary>
    /// An empty IHWChannel, used only to pass a non-null channel.
    /// </summary>
    private class Channel : IHWChannel
    {
    }
  }
}
