namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Modifiers that turn a string item of the value's range into its index and back.
  /// </summary>
  public static class CommonModifier
  {
    public static void PackStringItem(string input, ref byte output, IConsistentValue actualValue)
    {
      output = (byte)actualValue.Range.Items.IndexOf(input);
    }

    public static void TidyStringItem(byte input, ref string output, IConsistentValue actualValue)
    {
      output = actualValue.Range.Items[input];
    }
  }
}
