namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// A switch that inverts the signal of one pin of a slot; it starts off.
  /// </summary>
  public class ConsistentSignalInversionAccess : ConsistentValue, IConsistentSignalInversionAccess
  {
    public ConsistentSignalInversionAccess(string name, uint slot, uint slotPinNumber)
      : base(name, "", true, false, false, null)
    {
      Slot = slot;
      SlotPinNumber = slotPinNumber;
    }

    public uint Slot { get; private set; }

    public uint SlotPinNumber { get; private set; }
  }
}
