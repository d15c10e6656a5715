/*
 * Tests how the plugin loads its data files and the static pack and tidy modifiers, which turn
 * values into memory cells and back.
 */
using System;
using System.IO;
using Xunit;

namespace torneTec.HostCoreServer.HWSystem.Plugin.Tests
{
  /// <summary>
  /// The plugin's data files and its modifiers.
  /// </summary>
  public class DataTests
  {
    [Fact]
    public void CorruptDataFileIsReportedAndYieldsNoParameters()
    {
      string directory = Path.GetDirectoryName(typeof(PluginDataManager).Assembly.Location);
      // Writes unclosed XML next to the test assembly, under the name that the data manager called
      // Corrupt reads.
      File.WriteAllText(Path.Combine(directory, "Corrupt_Configuration.xml"), "<Plugin><Variant Number=\"1\" Channels=\"2\">");
      TextWriter console = Console.Out;
      StringWriter output = new StringWriter();
      // The error message goes to standard output, so it is captured here and restored in finally;
      // the assembly attribute in Host keeps the tests from running in parallel for this reason.
      Console.SetOut(output);
      try
      {
        PluginDataManager dataManager = new PluginDataManager("Corrupt", null);
        Assert.Empty(dataManager.GenerateParameters("Configuration", 1));
      }
      finally
      {
        Console.SetOut(console);
      }
      // Message 213/1/1 names the data set.
      Assert.Contains("Plugin 213/1/1 Critical: Corrupt", output.ToString());
    }

    [Fact]
    public void ModifiersPackAndTidy()
    {
      byte[] cells = null;
      double value = 0;
      // The cells start as null and Pack fills them in; the same two bytes appear at address 2 for
      // the default of 65 in PluginTests.
      DS1664Plugin.PackBoostVoltage(65, ref cells, null);
      Assert.Equal(new byte[] { 0x64, 0x19 }, cells);
      DS1664Plugin.TidyBoostVoltage(new byte[] { 0x40, 0x1F }, ref value, null);
      Assert.Equal(80, value);

      DS1664Plugin.PackInjectionTimeout(0.0125, ref cells, null);
      Assert.Equal(new byte[] { 125, 0 }, cells);
      DS1664Plugin.TidyInjectionTimeout(new byte[] { 125, 0 }, ref value, null);
      Assert.Equal(0.0125, value);

      // The same bytes come back at address 96 as Channel 2's OutputCurrent in
      // MeasurementDataTurnsIntoMonitoringValues.
      DS1664Plugin.TidyOutputCurrent(new byte[] { 0x10, 0xF1 }, ref value, null);
      Assert.Equal(2.72, value);

      DS1664Plugin.PackPeakADuration(0.001, ref cells, null);
      Assert.Equal(new byte[] { 4, 0 }, cells);
      DS1664Plugin.TidyPeakADuration(new byte[] { 4, 0 }, ref value, null);
      Assert.Equal(0.001, value);

      DS1664Plugin.PackActualTemperature(25.5, ref cells, null);
      Assert.Equal(new byte[] { 0x98, 0x01 }, cells);
      DS1664Plugin.TidyActualTemperature(new byte[] { 0x98, 0x01 }, ref value, null);
      Assert.Equal(25.5, value);
    }
  }
}
