/*
 * Validates that a minimum output peak current stays at least one unit below the maximum output
 * peak current of the same channel. Check reads two working references in order, minimum first and
 * then maximum. If both exist with values and the rule holds, it clears the last message and
 * returns Okay. Otherwise it reports a channel-related error message and returns Fault.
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
  public class PeakCurrentChecker : CheckBase
  {
    public PeakCurrentChecker(IConsistentElement checkedConsistent, string[] references)
      : base(checkedConsistent, references)
    {
    }
    public override CheckResultCode Check(IWorkingElement element)
    {
      IWorkingValue minOutputPeakCurrent = GetWorkingReferences(element)[0] as IWorkingValue;
      IWorkingValue maxOutputPeakCurrent = GetWorkingReferences(element)[1] as IWorkingValue;
      // The values must unbox as doubles for the comparison to run. For example, min 2 with max 3
      // passes because 3 <= 3, while min 2.5 with max 3 fails.
      if ((minOutputPeakCurrent != null) && (maxOutputPeakCurrent != null)
        && (minOutputPeakCurrent.Value != null) && (maxOutputPeakCurrent.Value != null)
        && ((double)minOutputPeakCurrent.Value + 1 <= (double)maxOutputPeakCurrent.Value))
      {
        LastCheckMessage = null;
        return CheckResultCode.Okay;
      }
      // A reference that names no working value is shown by its path, with no value.
      string minOutputPeakCurrentName = minOutputPeakCurrent == null ? References[0] : DmDisplay.getName(minOutputPeakCurrent);
      string maxOutputPeakCurrentName = maxOutputPeakCurrent == null ? References[1] : DmDisplay.getName(maxOutputPeakCurrent);
      // The constraint text reuses the minimum's unit for the added one, giving, for example,
      // Min(=2.5A) + 1A <= Max(=3A); a missing value formats as empty.
      string parameter = String.Format(CultureInfo.InvariantCulture, "{0}(={1}{2}) + 1{2} <= {3}(={4}{5})",
        new Object[] { minOutputPeakCurrentName, minOutputPeakCurrent?.Value, minOutputPeakCurrent?.Unit,
      maxOutputPeakCurrentName, maxOutputPeakCurrent?.Value, maxOutputPeakCurrent?.Unit });
      BaseMessage errorMessage = new ErrorChannelRelatedParameters(minOutputPeakCurrentName, maxOutputPeakCurrentName,
        element.Parent.Name, "PS-DINJ 2/1", parameter);
      // The handler instance is taken and then released around the submit, and the submitted
      // message is kept as LastCheckMessage for the caller.
      IMessage message = ModulePluginMessageHandler.GetInstance().SubmitMessage(errorMessage, null, null);
      LastCheckMessage = message;
      ModulePluginMessageHandler.ReleaseInstance();
      return CheckResultCode.Fault;
    }
  }
}
