/*
 * Validates that a hold current limit stays at least one unit below a peak current limit. Check
 * reads two working references in order, hold first and then peak. It passes when both references
 * exist and hold values. Otherwise it builds a readable constraint text, submits a channel-related
 * error message and keeps that message as the last check result.
 */
using System;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Plugin.Messages;
using torneTec.Common.MessageHandler;
using System.Globalization;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  [Serializable()]
  public class HoldCurrentChecker : CheckBase
  {
    public HoldCurrentChecker(IConsistentElement checkedConsistent, string[] references)
      : base(checkedConsistent, references)
    {
    }
    public override CheckResultCode Check(IWorkingElement element)
    {
      IWorkingValue holdCurrentLimit = GetWorkingReferences(element)[0] as IWorkingValue;
      IWorkingValue peakCurrentLimit = GetWorkingReferences(element)[1] as IWorkingValue;
      // Passes only when both references resolve to values that unbox as doubles and hold + 1 <=
      // peak. For example, hold 3 with peak 4 passes, while hold 3.5 with peak 4 fails.
      if ((holdCurrentLimit != null) && (peakCurrentLimit != null)
        && (holdCurrentLimit.Value != null) && (peakCurrentLimit.Value != null)
        && ((double)holdCurrentLimit.Value + 1 <= (double)peakCurrentLimit.Value))
      {
        LastCheckMessage = null;
        return CheckResultCode.Okay;
      }
      // A reference that names no working value is shown by its path, with no value.
      string holdCurrentLimitName = holdCurrentLimit == null ? References[0] : DmDisplay.getName(holdCurrentLimit);
      string peakCurrentLimitName = peakCurrentLimit == null ? References[1] : DmDisplay.getName(peakCurrentLimit);
      // The unit of the hold value is reused for the added one, and a missing value or unit
      // formats as empty text.
      string parameter = String.Format(CultureInfo.InvariantCulture, "{0}(={1}{2}) + 1{2} <= {3}(={4}{5})",
        new Object[] { holdCurrentLimitName, holdCurrentLimit?.Value, holdCurrentLimit?.Unit,
      peakCurrentLimitName, peakCurrentLimit?.Value, peakCurrentLimit?.Unit });
      BaseMessage errorMessage = new ErrorChannelRelatedParameters(holdCurrentLimitName, peakCurrentLimitName,
        element.Parent.Name, "PS-DINJ 2/1", parameter);
      // The handler instance is taken and released around the submit, and the submitted message
      // replaces any earlier LastCheckMessage.
      IMessage message = ModulePluginMessageHandler.GetInstance().SubmitMessage(errorMessage, null, null);
      LastCheckMessage = message;
      ModulePluginMessageHandler.ReleaseInstance();
      return CheckResultCode.Fault;
    }
  }
}
