namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Modifiers that scale a number to an unsigned 16-bit little-endian count and back.
  /// </summary>
  public static class UniversalModifyAide
  {
    public static void PackAndScale16Bit(double input, ref byte[] output, double scale, IConsistentValue actualValue)
    {
      ushort count = (ushort)System.Math.Round(input * scale);
      output = new byte[] { (byte)count, (byte)(count >> 8) };
    }

    public static void TidyAndScale16Bit(byte[] input, ref double output, double scale, IConsistentValue actualValue)
    {
      output = (input[0] | input[1] << 8) / scale;
    }
  }
}
