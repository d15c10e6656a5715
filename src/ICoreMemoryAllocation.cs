using torneTec.HostCoreServer.HWSystem.Plugin.Messages;
using global::System;
using global::System.Collections.Generic;
using global::System.Reflection;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Memory placement of a parameter: its location and how many cells it takes.
  /// </summary>
  public interface ICoreMemoryAllocation : IConsistentElement, IConsistentValue
  {
    /// <summary>
    /// Location of the parameter in the module memory.
    /// </summary>
    RapidProMemoryBlockLocation Location { get; set; }

    /// <summary>
    /// Number of cells of the parameter.
    /// </summary>
    uint CellBatch { get; set; }

    ICoreMemoryAllocation Duplicate();

    /// <summary>
    /// The overload takes a placement relative to the original, used when the parameter is copied.
    /// </summary>
    ICoreMemoryAllocation Duplicate(int relativePlacement);

    ICoreMemoryAllocation ShallowCopy();

    /// <summary>
    /// The value packed into its memory cells.
    /// </summary>
    byte[] PackValue();

    /// <summary>
    /// Sets the value tidied from its memory cells.
    /// </summary>
    void TidyValue(byte[] cells);
  }

  public interface ICoreParameterInformation
  {
    /// <summary>
    /// Gets the value type of the parameter.
    /// </summary>
    ConsistentCoreValueType ValueType { get; }
  }

  /// <summary>
  /// Value operations that bypass the normal context checks.
  /// </summary>
  public interface ICoreValue
  {
    //! Forces a new non-null value to this node.
    /** Creates a snapshot value of newValue at the time of invokation.
    *  I.e. this method doesn't assigns the reference of newValue to the current value.
    *  The actual value will change immediatly.
    *
    *  @param newValue The new value to establishing.
    *
    *  @throws ValueTypeException If the type of newValue differs from the actual value {type, format}.
    *
    *  @throws NullReferenceException If newValue is null.
    */
    void ForceValue<ValueType>(ValueType newValue);

    /// <summary>
    /// Forces the read-only-flag to true or false independent of the context.
    /// </summary>
    /// <param name="flag"></param>
    void ForceReadOnlyFlag(bool flag);

    /// <summary>
    /// Forces the name independent of the context.
    /// </summary>
    /// <remarks>
    /// You must not use a "\\" in the name. Parent nodes are defined by their name directly.
    /// </remarks>
    /// <param name="name"></param>
    void ForceName(string name);
  }
}
