using System;
using torneTec.HostCoreServer.DataModelActions;
using Modifier = torneTec.HostCoreServer.HWSystem.Plugin.UniversalModifyAide;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  //! This class implements the hardware description of the DS1664.
  [HWSystemPluginAttribute("Module block plugin", "Description", 0)]
  public class DS1664Plugin : IHWModulePlugin
  {
    /// <summary>
    /// This key selects both the required version entry and the plugin's parameter data.
    /// </summary>
    private static string identifier = "DS1664";

    /// <summary>
    /// The five migrate entries are positional, and the fifth one is read as MountingParameters
    /// when the mounting structure is ensured.
    /// </summary>
    private static PluginMigrateTable pluginMigrateTable = new PluginMigrateTable(
      new NodeMigrateInfo(1, "DefaultModuleMigrate"),
      new NodeMigrateInfo(1, "DefaultChannelMigrate"),
      new NodeMigrateInfo(1, "DefaultPortMigrate"),
      new NodeMigrateInfo(1, "DefaultPortMigrate"),
      new NodeMigrateInfo(1, "DefaultMountingMigrate"));

    private PluginDataManager dataManager;

    //! Constructor, which instantiates the plugin data manager
    public DS1664Plugin()
      : base()
    {
      dataManager = new PluginDataManager(identifier, torneTec.HostCoreServer.Properties.DS1664ResX.ResourceManager);
    }

    /** IHWModulePlugin.RequiredVersion
      * 
      * Gets the required plugin version
      *
      * @see IVersionCompare
      *
    */
    public string RequiredVersion
    {
      get
      {
        return RequiredVersionTable.GetVersionInfo(identifier);
      }
    }

    /** IHWModulePlugin.InitHWModule
      *
      * Initializes a new created hardware module.
      * @param module The module to initialize
      * @param inventoryData A node with parameter/value pairs to initialize the module.
      *
      * @return null (module has not been changed)
    */
    public HWModuleInitParameter InitHWModule(IHWModule module, HWModuleInitParameter inventoryData)
    {
      return null;
    }

    /** IHWModulePlugin.SetDefaultValues
      *
      * Called after the addition of a new module to a slot.
      *
      * Sets the default values of a module.
      * @param configurationData Default configData node the module block
      * @param position The module position in the testbench 
    */
    public void SetDefaultValues(IConsistentNode configurationData, ModulePosition position)
    {
      PluginAssistance.SynchronizeCoreValues(this.dataManager.GenerateParameters("System Monitoring", position.Variant), configurationData);
    }

    /** IHWModulePlugin.GetMeasurementActionMemory
      *
      * Used for the conversion of working values to measurement-action data.
      * 
      * @param channel the hardware channel, the actions are "located at", i.e. the ioport hardware channel or signal
      * for digital IO's and adc hw channel for analog IO channels.
      * @param measurementType The measurement class ("System Monitoring").
      * @param position The module position in the testbench
      * @return null (No measurement action memory required at all)
    */
    public RapidProMemoryBlock[] GetMeasurementActionMemory(IHWChannel channel, string measurementType, ModulePosition position)
    {
      return null;
    }

    /**
      * IHWModulePlugin.UpdateMeasurementActionMemory
      *
      * Estimates the required measurement-action memory.
      * @param channel the hardware channel, the actions are "located at", i.e. the ioport hardware channel or signal
      * for digital IO's and adc hw channel for analog IO channels.
      * @param memoryBlock The memory to synchronize
      * @param measurementType The measurement class ("System Monitoring")
      * @param position The module position in the testbench
      *
      * @return null (No measurement action memory required at all)
    */

    public RapidProMemoryBlock[] UpdateMeasurementActionMemory(IHWChannel channel, RapidProMemoryBlock[] memoryBlock, string measurementType, bool enable, ModulePosition position)
    {
      return null; //No measurement action memory required at all
    }

    /** IHWModulePlugin.GetMeasurementDataMemory
      *
      * Used for conversion of measurement-data to working values and back.
      *
      * Estimates a node containing all memory that this plugin uses.
      * @param channel The channel, the memory is located at. The core device in case of system monitoring.
      * @param measurementType The measurement class ("System Monitoring")
      * @param position The module position in the testbench
      *
      * @return The memory element.
    */
    public RapidProMemoryBlock[] GetMeasurementDataMemory(IHWChannel channel, string measurementType, ModulePosition position)
    {
      // Only system monitoring with no channel has a data memory map; every other request returns
      // null.
      if (measurementType == null)
      {
        return null;
      }

      if (measurementType == "System Monitoring" && channel == null)
      {
        return PluginAssistance.CumulateMemory(dataManager.GenerateParameters("System Monitoring", position.Variant), false, ParameterAccessibility.Readable);
      }

      return null;
    }

    /** IHWModulePlugin.ConvertMeasurementDataToWorkingData
      *
      * Converts a measurement-data memory block to the corresponding working data.
      * @param rapidProMem The memory block containing measured data
      * @param node The node of working data to update  ("System Monitoring" node in this case)
      * @param measurementType The measurement class ("System Monitoring")
    */
    public void ConvertMeasurementDataToWorkingData(RapidProMemoryBlock[] rapidProMem, IWorkingNode node, string measurementType)
    {
      if (rapidProMem == null || node == null || measurementType == null)
      {
        return;
      }

      IWorkingNode monitoringNode;
      if (measurementType == "System Monitoring")
      {
        if (node.TryGetNode("System Monitoring", out monitoringNode))
        {
          PluginAssistance.UpdateMonitoringParameters(rapidProMem, monitoringNode);
          // Besides the monitoring node itself, only children whose names start with "Channel" are
          // updated; all other children are skipped.
          foreach (IWorkingElement channel in monitoringNode)
          {
            if (channel.Name.StartsWith("Channel", StringComparison.Ordinal))
            {
              PluginAssistance.UpdateMonitoringParameters(rapidProMem, (IWorkingNode)channel);
            }
          }
        }
      }
    }

    /** IHWModulePlugin.GetConfigParameterMemory
      *
      * Used for conversion of working values to config data and back.
      * Estimates a node containing all memory that this plugin uses.
      * @param moduleBlock The module block
      * @return The memory element
    */
    public RapidProMemoryBlock[] GetConfigParameterMemory(IGeneralConfigBlock moduleBlock)
    {
      if (moduleBlock != null)
      {
        return PluginAssistance.CumulateMemory(moduleBlock.ConfigData as IConsistentElement, false, ParameterAccessibility.Readable);
      }

      return null;
    }

    /** IHWModulePlugin.InitConfigElement
      *
      * Used to create the configuration structure in the config data node.
      * @param moduleBlock The module block
    */
    public void InitConfigElement(IModuleBlock moduleBlock)
    {
      if (moduleBlock == null)
      {
        return;
      }

      // Get the variant
      uint variant = PluginAssistance.ExtractVariantNo(moduleBlock.Properties);
      // Variant 0 leaves the configuration untouched.
      if (variant != 0)
      {        
        dataManager.UpdatePluginTextValues(moduleBlock, moduleBlock.ModulePosition.IsSingleUnit);
        dataManager.UpdateInversionAccess(moduleBlock, variant);

        // Configuration parameters are attached before the monitoring subtree, and the migrate
        // version is stamped only after both exist.
        dataManager.AttachParameters(moduleBlock.ConfigData, "Configuration", "Configuration", variant);

        IConsistentNode monitoringNode = dataManager.EnsureSetupStructure(moduleBlock.ConfigData, "System Monitoring", "System Monitoring", variant);
        dataManager.AttachParameters(monitoringNode, "System Monitoring", variant);
        
        PluginDataManager.UpdateConfigMigrateVersion(moduleBlock, pluginMigrateTable);

        IConsistentValue input;
        // PeakADuration is made writable at this point; the operation-mode actions later set its
        // read-only flag again.
        if (moduleBlock.ConfigData.TryGetValue("Channel 1\\Configuration\\PeakADuration", out input))
        {
          ((ConsistentCoreValue<double, byte[]>)input).ForceReadOnlyFlag(false);
        }

        if (moduleBlock.ConfigData.TryGetValue("Channel 2\\Configuration\\PeakADuration", out input))
        {
          ((ConsistentCoreValue<double, byte[]>)input).ForceReadOnlyFlag(false);
        }
      }
    }

    /** IHWModulePlugin.ConvertConfigParametersToModuleMem
      *
      * Converts config data to raw memory data.
      * @param configData The config data node to transform
      * @return The generated memory element
    */
    public RapidProMemoryBlock[] ConvertConfigParametersToModuleMem(IConsistentNode configData)
    {
      // Only read-writable parameters are packed into the module memory.
      return PluginAssistance.CumulateMemory(configData, true, ParameterAccessibility.ReadWritable);
    }

    /** IHWModulePlugin.ConvertModuleMemToConfigParameters
      *
      * Converts raw memory data to config data.
      * @param memory The memory block to transform
      * @param configData The config data node to update
    */
    public void ConvertModuleMemToConfigParameters(RapidProMemoryBlock[] rapidProMem, IConsistentNode configData)
    {
      if (configData == null)
      {
        return;
      }

      PluginAssistance.UpdateSetupParameters(rapidProMem, configData);
    }

    /** IHWModulePlugin.GetMountingParameterMemory
      *
      * Used for conversion of working values to mounting parameter and back.
      * Used to get a RapidPro memory element for the module.
      * @param moduleBlock The module block
      * @return The generated memory element
    */
    public RapidProMemoryBlock[] GetMountingParameterMemory(IConsistentNode HWModuleProperties)
    {
      uint variant = PluginAssistance.ExtractVariantNo(HWModuleProperties);
      if (variant != 0)
      {
        return dataManager.GenerateMemoryMap("Mounting", ParameterAccessibility.Readable, variant);
      }

      return null;
    }

    ///** IHWModulePlugin.ConvertMountingParameterToModuleMem
    //  *
    //  * Converts mounting parameters to raw memory data.
    //  * @param mountingData The mounting parameters to transform
    //  * @return The generated memory element
    //*/
    public RapidProMemoryBlock[] ConvertMountingParametersToModuleMem(IConsistentNode mountingData)
    {
      return PluginAssistance.CumulateMemory(mountingData,
        true,
        ParameterAccessibility.ReadWritable);
    }

    /** IHWModulePlugin.InitMountingParameters
      *
      * Used to create the mounting structure in the mounting node.
      * @param memory The memory block used for initialization
      * @param HWModuleProperties The module structure
    */
    public void InitMountingParameters(RapidProMemoryBlock[] memory, IConsistentNode HWModuleProperties)
    {
      if (HWModuleProperties == null)
      {
        return;
      }

      uint variant = PluginAssistance.ExtractVariantNo(HWModuleProperties);
      if (variant != 0)
      {
        //Ensure correct structure.
        IConsistentNode node = dataManager.EnsureVersionSetupStructure(HWModuleProperties, "Mounting Parameters", "Mounting", variant, pluginMigrateTable.MountingParameters);
        dataManager.AttachParameters(node, "Mounting", variant);

        PluginAssistance.UpdateSetupParameters(memory, node);
      }
    }

    # region Assignment properties
    public static void PackBoostVoltage(double input, ref byte[] output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      Modifier.PackAndScale16Bit(input, ref output, 100, actualValue);
    }

    public static void TidyBoostVoltage(byte[] input, ref double output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      Modifier.TidyAndScale16Bit(input, ref output, 100, actualValue);
      output = Math.Round(output, 2);
    }

    public static void PackInjectionTimeout(double input, ref byte[] output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      // The value is scaled by 10000 and rounded to a 16-bit count, so 0.0125 becomes 125; inputs
      // above 6.5535 do not fit in 16 bits.
      input = Math.Round(input * 10000);
      output = BitConverter.GetBytes((ushort)input);
    }

    public static void TidyInjectionTimeout(byte[] input, ref double output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      Modifier.TidyAndScale16Bit(input, ref output, 10000, actualValue);
      output = Math.Round(output, 4);
    }

    public static void PackOutputCurrent(double input, ref byte[] output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      Modifier.PackAndScale16Bit(input, ref output, 100, actualValue);
    }

    public static void TidyOutputCurrent(byte[] input, ref double output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      // Only the low 12 bits carry the current, so the upper four bits are cleared before scaling.
      input = MaskWith0x0FFF(input);

      Modifier.TidyAndScale16Bit(input, ref output, 100, actualValue);
      output = Math.Round(output, 2);
    }

    public static void PackPeakADuration(double input, ref byte[] output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      // The duration in seconds is turned into 250-microsecond ticks with rounding, so 0.001 s
      // becomes 4 ticks.
      ushort value = (ushort)((input * 1000000) / 250 + 0.5);
      output = BitConverter.GetBytes(value);
    }

    public static void TidyPeakADuration(byte[] input, ref double output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      ushort value = BitConverter.ToUInt16(input, 0);
      // Each tick is 250 µs, so 4 ticks read back as 0.001 s; rounding to five places keeps values
      // on the tick grid.
      output = (double)value * 250 / 1000000; 
      output = Math.Round(output, 5);
    }

    public static void PackActualTemperature(double input, ref byte[] output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      // One unit is 1/16 degree, so 25.5 becomes 408; fractions below 1/16 are cut off.
      short value = (short)(input * 16.0);
      output = BitConverter.GetBytes(value);
    }

    public static void TidyActualTemperature(byte[] input, ref double output, torneTec.HostCoreServer.IConsistentValue actualValue)
    {
      short value = BitConverter.ToInt16(input, 0);
      output = Math.Round(value * 0.0625, 4);
    }

    private static Byte[] MaskWith0x0FFF(Byte[] output)
    {
      // The low two bytes are read as a signed value and masked to 0..4095.
      int value = BitConverter.ToInt16(output, 0);
      output = BitConverter.GetBytes((short)(value & 0x0FFF));
      return output;
    }

    # endregion

    # region All Readonly actions

    /// <summary>
    /// modifier to set all the readonly flags of the current values
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    [torneTec.HostCoreServer.DataModelActions.Action(torneTec.HostCoreServer.DataModelActions.ActionTarget.OnParentChanged)]
    public static void SetAllReadOnlyWorkingValues(object sender, ActionEventArgs e)
    {
      // Runs when the parent changes. Byte 0 of the selected item makes the B current limits and
      // the peak timeout writable and locks PeakADuration; byte 1 does the reverse.
      IWorkingValue operationMode = sender as IWorkingValue;
      string operationModeName = operationMode.Name;
      if (operationMode != null)
      {
        byte operationModeSelection = 0;
        CommonModifier.PackStringItem(Convert.ToString(operationMode.Value), ref operationModeSelection, operationMode.ConsistentElement);
        if (operationModeSelection.Equals((byte)(0)))
        {
          ToggleWorkingValues(operationMode, false);
        }
        if (operationModeSelection.Equals((byte)(1)))
        {
          ToggleWorkingValues(operationMode, true);
        }
      }
    }
    /// <summary>
    /// common methode to find the respective current limits from different treee modes and to ste the readonly flag
    /// </summary>
    /// <param name="workingValue"></param>
    /// <param name="readOnlyFlag"></param>
    private static void ToggleWorkingValues(IWorkingValue workingValue, Boolean readOnlyFlag)
    {
      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 1\\Configuration\\MaxOutputPeakCurrent_B")).ReadOnly = readOnlyFlag;
      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 1\\Configuration\\MinOutputPeakCurrent_B")).ReadOnly = readOnlyFlag;

      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 2\\Configuration\\MaxOutputPeakCurrent_B")).ReadOnly = readOnlyFlag;
      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 2\\Configuration\\MinOutputPeakCurrent_B")).ReadOnly = readOnlyFlag;

      ((IWorkingValue)workingValue.Parent.GetValue("InjectionPeakTimeout")).ReadOnly = readOnlyFlag;

      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 1\\Configuration\\PeakADuration")).ReadOnly = !readOnlyFlag;
      ((IWorkingValue)((IWorkingNode)workingValue.Root).GetValue("Channel 2\\Configuration\\PeakADuration")).ReadOnly = !readOnlyFlag;
    }

    /// <summary>
    /// common methode to read the operation mode and to ste the readonly flag
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="readOnlyFlag"></param>
    private static void SetReadOnlyStatus(object sender, bool readOnlyFlag)
    {
      IWorkingValue workingValue = sender as IWorkingValue;
      if (workingValue != null)
      {
        byte operationModeSelection = 0;
        IConsistentValue actualValue;
        ((IConsistentNode)workingValue.ConsistentElement.Root).TryGetValue("Configuration\\OperationMode", out actualValue);
        CommonModifier.PackStringItem(Convert.ToString(actualValue.Value), ref operationModeSelection, actualValue);
        if (operationModeSelection.Equals((byte)(0)))
        {
          workingValue.ReadOnly = !readOnlyFlag;
        }
        if (operationModeSelection.Equals((byte)(1)))
        {
          workingValue.ReadOnly = readOnlyFlag;
        }
      }
    }

    private static void SetReadOnlyStatusToTrue(object sender)
    {
      IWorkingValue workingValue = sender as IWorkingValue;
      if (workingValue != null)
      {
        workingValue.ReadOnly = true;
      }
    }

    [torneTec.HostCoreServer.DataModelActions.Action(torneTec.HostCoreServer.DataModelActions.ActionTarget.OnCheck)]
    public static void SetReadOnlyTrueForSingleCtrlMode(object sender, ActionEventArgs e)
    {
      IWorkingValue workingValue = sender as IWorkingValue;
      string workingValueName = workingValue.Name;
      if (workingValue != null)
      {
        SetReadOnlyStatus(sender, true);
      }
    }

    [torneTec.HostCoreServer.DataModelActions.Action(torneTec.HostCoreServer.DataModelActions.ActionTarget.OnCheck)]
    public static void SetReadOnlyFalseForSingleCtrlMode(object sender, ActionEventArgs e)
    {
      IWorkingValue workingValue = sender as IWorkingValue;
      string workingValueName = workingValue.Name;
      if (workingValue != null)
      {
        SetReadOnlyStatus(sender, false);
      }
    }

    #endregion

    #region Configuration Actions

    [torneTec.HostCoreServer.DataModelActions.Action(torneTec.HostCoreServer.DataModelActions.ActionTarget.OnChanged)]
    public static void UpdatePeakADuration(object sender, ActionEventArgs e)
    {
      // check sender 
      IWorkingValue workingValue = sender as IWorkingValue;
      if (workingValue != null)
      {
        // check the sender is in which channel then correct the peak A duration of that channel
        if (workingValue.Parent.Parent.Name == "Channel 1")
        {
          CorrectTimerADuration(((IWorkingNode)workingValue.Root).GetValue("Channel 1\\Configuration\\PeakADuration"));
        }
        if (workingValue.Parent.Parent.Name == "Channel 2")
        {
          CorrectTimerADuration(((IWorkingNode)workingValue.Root).GetValue("Channel 2\\Configuration\\PeakADuration"));
        }
      }
    }

    /// <summary>
    /// Snaps the stored duration to the nearest 250 µs tick, so 0.0011 s becomes 0.001 s, matching
    /// what PackPeakADuration would send.
    /// </summary>
    private static void CorrectTimerADuration(IWorkingElement peakATimer)
    {
      IConsistentValue actualValue = (IConsistentValue)peakATimer.ConsistentElement;
      IConsistentValueInternal value = (IConsistentValueInternal)actualValue;

      uint usValue = (ushort)((Convert.ToDouble(actualValue.Value) * 1000000) / 250 + 0.5);
      value.SetValue((double)usValue * 250 / 1000000);
    }
    #endregion Actions
  }
}
