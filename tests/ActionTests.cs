/*
 * Drives the plugin's actions and checks the way the host does. Each value is changed through a
 * WorkingValue, whose setter stores the value and then raises the consistent value's actions with
 * the working value as sender. The tests read back ReadOnly flags, snapped values, check results
 * and messages. They build small standalone nodes to exercise the action buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.HostCoreServer.DataModelActions;
using Xunit;

namespace torneTec.HostCoreServer.HWSystem.Plugin.Tests
{
  /// <summary>
  /// The data-model actions and checks, run as the host runs them: through working values.
  /// </summary>
  public class ActionTests
  {
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets a freshly initialised
    /// variant-1 module and its own working tree.
    /// </summary>
    private readonly WorkingNode root = new WorkingNode(Host.InitModule(new DS1664Plugin()).ConfigData);

    private IWorkingValue Working(string path)
    {
      // GetValue yields null when a path segment names no child, and a path that ends on a node
      // throws on this cast.
      return (IWorkingValue)root.GetValue(path);
    }

    private CheckResultCode[] RunChecks(string channel)
    {
      IWorkingNode node;
      Assert.True(root.TryGetNode(channel + "\\Configuration", out node));
      // Results follow the node's Checks list, which holds the checkers in the order their
      // constructors registered them; the tests index results by that order.
      return node.ConsistentElement.Checks.Select(check => check.Check(node)).ToArray();
    }

    [Fact]
    public void OperationModeGreysOutTheValuesOfTheOtherMode()
    {
      string[] modeB = { "Channel 1\\Configuration\\MinOutputPeakCurrent_B", "Channel 2\\Configuration\\MaxOutputPeakCurrent_B", "Configuration\\InjectionPeakTimeout" };
      string[] peakADurations = { "Channel 1\\Configuration\\PeakADuration", "Channel 2\\Configuration\\PeakADuration" };

      Working("Configuration\\OperationMode").Value = "Single control";
      Assert.All(modeB, path => Assert.True(Working(path).ReadOnly, path));
      Assert.All(peakADurations, path => Assert.False(Working(path).ReadOnly, path));
      // Writing a greyed-out value does not clear its ReadOnly flag.
      Working("Channel 1\\Configuration\\MinOutputPeakCurrent_B").Value = 7.0;
      Assert.True(Working("Channel 1\\Configuration\\MinOutputPeakCurrent_B").ReadOnly);

      Working("Configuration\\OperationMode").Value = "Dual control";
      Assert.All(modeB, path => Assert.False(Working(path).ReadOnly, path));
      Assert.All(peakADurations, path => Assert.True(Working(path).ReadOnly, path));
    }

    [Fact]
    public void PeakADurationSnapsToTheTimerGridOfItsChannel()
    {
      Working("Channel 1\\Configuration\\PeakADuration").Value = 0.0013;
      Working("Channel 2\\Configuration\\PeakADuration").Value = 0.0011;

      // Both values are set before either is read, so each channel's value snaps without
      // disturbing the other: 0.0013 becomes 0.00125 and 0.0011 becomes 0.001.
      Assert.Equal(0.001, Working("Channel 2\\Configuration\\PeakADuration").Value);
      Assert.Equal(0.00125, Working("Channel 1\\Configuration\\PeakADuration").Value);
    }

    [Fact]
    public void ChecksTestTheCurrentLimits()
    {
      Assert.All(RunChecks("Channel 1").Concat(RunChecks("Channel 2")), result => Assert.Equal(CheckResultCode.Okay, result));

      // A limit of 10.5 faults only the first check, and the value of 11.0 below passes again.
      Working("Channel 1\\Configuration\\MaxOutputPeakCurrent_A").Value = 10.5;
      Assert.Equal(new[] { CheckResultCode.Fault, CheckResultCode.Okay, CheckResultCode.Okay }, RunChecks("Channel 1"));
      CheckBase peakCheck = root.GetValue("Channel 1\\Configuration").ConsistentElement.Checks[0];
      // The text is the module name, the numbers 213/1/4 and the severity, then the parameters
      // joined by "; ". The parameters start with both value names and the channel.
      Assert.StartsWith("Plugin 213/1/4 Critical: MinOutputPeakCurrent_A; MaxOutputPeakCurrent_A; Channel 1; PS-DINJ 2/1; ", peakCheck.LastCheckMessage.Text);

      Working("Channel 1\\Configuration\\MaxOutputPeakCurrent_A").Value = 11.0;
      Assert.Equal(CheckResultCode.Okay, RunChecks("Channel 1")[0]);
      // A passing check clears the message left by its earlier fault.
      Assert.Null(peakCheck.LastCheckMessage);

      Working("Channel 2\\Configuration\\MaxOutputHoldCurrent").Value = 9.5;
      Assert.Equal(new[] { CheckResultCode.Okay, CheckResultCode.Okay, CheckResultCode.Fault }, RunChecks("Channel 2"));

      // A reference that names no value is a fault with a message, on either side.
      IWorkingElement channel1 = root.GetValue("Channel 1\\Configuration");
      // Each constructor also appends its checker to Channel 1's Checks list; here the checkers
      // are run directly instead of through RunChecks.
      foreach (CheckBase check in new CheckBase[] { new PeakCurrentChecker(channel1.ConsistentElement, new[] { "Missing", "MaxOutputPeakCurrent_A" }),
        new HoldCurrentChecker(channel1.ConsistentElement, new[] { "MaxOutputHoldCurrent", "Missing" }) })
      {
        Assert.Equal(CheckResultCode.Fault, check.Check(channel1));
        Assert.Contains("Missing", check.LastCheckMessage.Text);
      }
    }

    [Fact]
    public void ActionButtonCallsItsHandler()
    {
      ConsistentNode node = new ConsistentNode("Buttons");
      List<object> senders = new List<object>();
      // A second Insert under the same name adds neither a value nor its handler, and a null node
      // yields null.
      Assert.Same(node, ActionButton.Insert(node, "Apply", (sender, e) => senders.Add(sender)));
      ActionButton.Insert(node, "Apply", (sender, e) => senders.Add(null));
      Assert.Null(ActionButton.Insert(null, "Apply", (sender, e) => senders.Add(null)));

      IWorkingValue button = (IWorkingValue)Assert.Single(new WorkingNode(node));
      button.Value = true;
      // Only the first handler ran, and its sender is the working button value itself.
      Assert.Equal(new object[] { button }, senders);
    }

    [Fact]
    public void ActionButtonFiresTheRootsCustomActionAndResets()
    {
      ConsistentNode node = new ConsistentNode("Buttons");
      ActionButton.Insert(node, "Start", "StartRecording", ProcessorState.Running);
      // This node is built without a parent, so it is its own Root, and the button's event lands
      // on its CustomAction.
      WorkingNode buttons = new WorkingNode(node);
      List<HWSystemEnableDataModelEvents> events = new List<HWSystemEnableDataModelEvents>();
      buttons.CustomAction += (sender, e) => events.Add(e);

      IWorkingValue button = (IWorkingValue)buttons.GetValue("Start");
      Assert.Equal(false, button.Value);
      button.Value = true;

      HWSystemEnableDataModelEvents fired = Assert.Single(events);
      Assert.Equal("StartRecording", fired.EventType);
      Assert.Equal(ProcessorState.Running, fired.RequiredProcessorState);
      // The button reads false again after firing.
      Assert.Equal(false, button.Value);
    }
  }
}
