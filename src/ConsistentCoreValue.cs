/*
 * Binds a user-facing value to cells of module memory at Location. PackValue passes the user value
 * through PackModifier to get hardware data: a byte becomes one cell, and a byte array is used as
 * it is. TidyValue runs the reverse conversion through TidyModifier and stores the result.
 * Duplicate builds an independent copy at a shifted address. The value is always created visible.
 */
using System;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// A consistent value placed in the module memory, packed and tidied by its modifiers.
  /// </summary>
  public class ConsistentCoreValue<UserType, HardwareType> : ConsistentValue, IConsistentCoreValue<UserType, HardwareType>, ICoreValue
  {
    public ConsistentCoreValue(string name, string unit, bool readOnly, UserType value, IRange range, ConsistentCoreValueType valueType,
      RapidProMemoryBlockLocation location, uint cellBatch, ModifyMethod<UserType, HardwareType> packModifier, ModifyMethod<HardwareType, UserType> tidyModifier)
      : base(name, unit, true, readOnly, value, range)
    {
      ValueType = valueType;
      Location = location;
      CellBatch = cellBatch;
      PackModifier = packModifier;
      TidyModifier = tidyModifier;
    }

    public ModifyMethod<UserType, HardwareType> PackModifier { get; private set; }

    public ModifyMethod<HardwareType, UserType> TidyModifier { get; private set; }

    public ConsistentCoreValueType ValueType { get; private set; }

    public RapidProMemoryBlockLocation Location { get; set; }

    public uint CellBatch { get; set; }

    public ICoreMemoryAllocation Duplicate()
    {
      return Duplicate(0);
    }

    public ICoreMemoryAllocation Duplicate(int relativePlacement)
    {
      // The copy keeps the range, type, cell count and modifiers, and moves the address; for
      // example, address 16 with relativePlacement 32 gives 48.
      return new ConsistentCoreValue<UserType, HardwareType>(Name, Unit, ReadOnly, (UserType)Value, Range, ValueType,
        new RapidProMemoryBlockLocation((uint)(Location.Address + relativePlacement)), CellBatch, PackModifier, TidyModifier);
    }

    public ICoreMemoryAllocation ShallowCopy()
    {
      // Unlike Duplicate, the clone shares the Location, Range and Checks list instances and the
      // ActionEvent subscribers with this value.
      return (ICoreMemoryAllocation)MemberwiseClone();
    }

    public byte[] PackValue()
    {
      HardwareType output = default(HardwareType);
      PackModifier((UserType)Value, ref output, this);
      byte[] cells = output as byte[];
      // A byte output is boxed, so the cast yields null and the byte is wrapped as a single cell.
      return cells ?? new byte[] { Convert.ToByte(output) };
    }

    public void TidyValue(byte[] cells)
    {
      // For a byte hardware type only the first cell is used, so cells must hold at least one
      // byte.
      object input = typeof(HardwareType) == typeof(byte) ? (object)cells[0] : cells;
      UserType output = default(UserType);
      TidyModifier((HardwareType)input, ref output, this);
      SetValue(output);
    }

    /// <summary>
    /// Stores the value as given, without the modifiers or the read-only flag; PackValue later
    /// casts it to UserType.
    /// </summary>
    public void ForceValue<ValueType>(ValueType newValue)
    {
      SetValue(newValue);
    }

    public void ForceReadOnlyFlag(bool flag)
    {
      ReadOnly = flag;
    }

    public void ForceName(string name)
    {
      Name = name;
    }
  }
}
