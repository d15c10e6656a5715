// Stands in for the host program (HostCoreServer) so that the plugin can run without it:
// the hardware system's plugin interface, module blocks, memory blocks and message handler.
using System;
using torneTec.Common.MessageHandler;

namespace torneTec.HostCoreServer.DataModelActions
{
  public class ActionEventArgs : EventArgs
  {
  }

  public enum ActionTarget
  {
    FireAndForget,
    OnChanged,
    OnParentChanged,
    OnCheck
  }

  /// <summary>
  /// Marks a method as a data-model action.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class ActionAttribute : Attribute
  {
    public ActionAttribute(ActionTarget target)
    {
    }
  }
}

namespace torneTec.HostCoreServer.HWSystem
{
  public enum ProcessorState
  {
    Stopped,
    Running
  }

  /// <summary>
  /// Arguments of a custom data model action.
  /// </summary>
  public class HWSystemEnableDataModelEvents : EventArgs
  {
    public HWSystemEnableDataModelEvents(string eventType, ProcessorState requiredProcessorState)
    {
      EventType = eventType;
      RequiredProcessorState = requiredProcessorState;
    }

    public string EventType { get; private set; }

    public ProcessorState RequiredProcessorState { get; private set; }
  }

  /// <summary>
  /// Marks a class as a hardware system plugin.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class HWSystemPluginAttribute : Attribute
  {
    public HWSystemPluginAttribute(string name, string description, int version)
    {
    }
  }

  /// <summary>
  /// The hardware description of one module, as the host loads it.
  /// </summary>
  public interface IHWModulePlugin
  {
    string RequiredVersion { get; }

    HWModuleInitParameter InitHWModule(IHWModule module, HWModuleInitParameter inventoryData);

    void SetDefaultValues(IConsistentNode configurationData, ModulePosition position);

    RapidProMemoryBlock[] GetMeasurementActionMemory(IHWChannel channel, string measurementType, ModulePosition position);

    RapidProMemoryBlock[] UpdateMeasurementActionMemory(IHWChannel channel, RapidProMemoryBlock[] memoryBlock, string measurementType, bool enable, ModulePosition position);

    RapidProMemoryBlock[] GetMeasurementDataMemory(IHWChannel channel, string measurementType, ModulePosition position);

    void ConvertMeasurementDataToWorkingData(RapidProMemoryBlock[] rapidProMem, IWorkingNode node, string measurementType);

    RapidProMemoryBlock[] GetConfigParameterMemory(IGeneralConfigBlock moduleBlock);

    void InitConfigElement(IModuleBlock moduleBlock);

    RapidProMemoryBlock[] ConvertConfigParametersToModuleMem(IConsistentNode configData);

    void ConvertModuleMemToConfigParameters(RapidProMemoryBlock[] rapidProMem, IConsistentNode configData);

    RapidProMemoryBlock[] GetMountingParameterMemory(IConsistentNode HWModuleProperties);

    RapidProMemoryBlock[] ConvertMountingParametersToModuleMem(IConsistentNode mountingData);

    void InitMountingParameters(RapidProMemoryBlock[] memory, IConsistentNode HWModuleProperties);
  }

  public interface IHWModule
  {
  }

  public interface IHWChannel
  {
  }

  public class HWModuleInitParameter
  {
  }

  /// <summary>
  /// Where a module sits in the testbench.
  /// </summary>
  public class ModulePosition
  {
    public uint Variant { get; set; }

    public bool IsSingleUnit { get; set; }

    public uint Slot { get; set; }
  }

  public interface IGeneralConfigBlock
  {
    IConsistentNode ConfigData { get; }
  }

  public interface IModuleBlock : IGeneralConfigBlock
  {
    IConsistentNode Properties { get; }

    ModulePosition ModulePosition { get; }
  }

  /// <summary>
  /// A module's block with empty configuration data and properties.
  /// </summary>
  public class ModuleBlock : IModuleBlock
  {
    public ModuleBlock(ModulePosition modulePosition)
    {
      ModulePosition = modulePosition;
      ConfigData = new ConsistentNode("ConfigData");
      Properties = new ConsistentNode("Properties");
    }

    public IConsistentNode ConfigData { get; private set; }

    public IConsistentNode Properties { get; private set; }

    public ModulePosition ModulePosition { get; private set; }
  }

  public class RapidProMemoryBlockLocation
  {
    public RapidProMemoryBlockLocation(uint address)
    {
      Address = address;
    }

    public uint Address { get; private set; }
  }

  /// <summary>
  /// Module memory at a location; one cell is one byte.
  /// </summary>
  public class RapidProMemoryBlock
  {
    public RapidProMemoryBlock(RapidProMemoryBlockLocation location, byte[] data)
    {
      Location = location;
      Data = data;
    }

    public RapidProMemoryBlockLocation Location { get; private set; }

    public byte[] Data { get; private set; }
  }

  /// <summary>
  /// Shows the plugin's messages on standard output.
  /// </summary>
  public class ModulePluginMessageHandler
  {
    private static ModulePluginMessageHandler instance;

    public static ModulePluginMessageHandler GetInstance()
    {
      if (instance == null)
      {
        instance = new ModulePluginMessageHandler();
      }
      return instance;
    }

    public static void ReleaseInstance()
    {
      instance = null;
    }

    public IMessage SubmitMessage(BaseMessage message, object sender, object context)
    {
      Console.WriteLine(message.Text);
      return message;
    }
  }
}
