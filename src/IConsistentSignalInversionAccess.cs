namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Identifies the slot and pin whose signal is inverted.
  /// </summary>
  public interface IConsistentSignalInversionAccess : IConsistentValue
  {
    /// <summary>
    /// The slot to invert.
    /// </summary>
    uint Slot { get; }

    /// <summary>
    /// Pin number of the slot.
    /// </summary>
    uint SlotPinNumber { get; }
  }
}
