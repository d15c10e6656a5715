/*
 * Defines three critical plugin messages that share a module name and the same main and sub module
 * numbers. They differ in message code, dialog format and the parameters they carry.
 */
using torneTec.Common.MessageHandler;

namespace torneTec.HostCoreServer.HWSystem.Plugin.Messages
{
  public class CorruptXmlFileFound : BaseMessage
  {
    public CorruptXmlFileFound(object DSNumber)
      : base((Severity)MessageSeverity.Critical)
    {
      base.ModuleName = "Plugin";
      this.MainModuleNumber = 213;
      this.SubModuleNumber = 1;
      this.MessageCode = 1;
      this.DialogFormat = DialogFormat.DoNotHide;
      base.AddParameter(DSNumber);
    }
  }

  public class ErrorModuleRelatedParameters : BaseMessage
  {
    public ErrorModuleRelatedParameters(string parameter1, string parameter2, string moduleName, string constraint)
      : base((Severity)MessageSeverity.Critical)
    {
      base.ModuleName = "Plugin";
      this.MainModuleNumber = 213;
      this.SubModuleNumber = 1;
      this.MessageCode = 3;
      this.DialogFormat = DialogFormat.DoNotHide;
      // Parameters are added in argument order, so callers must pass both parameter names before
      // the module name and the constraint.
      this.AddParameter(parameter1);
      this.AddParameter(parameter2);
      this.AddParameter(moduleName);
      this.AddParameter(constraint);
    }
  }

  public class ErrorChannelRelatedParameters : BaseMessage
  {
    public ErrorChannelRelatedParameters(string parameter1, string parameter2, string channelName, string moduleName, string constraint)
      : base((Severity)MessageSeverity.Critical)
    {
      base.ModuleName = "Plugin";
      this.MainModuleNumber = 213;
      this.SubModuleNumber = 1;
      this.MessageCode = 4;
      // Unlike the other two messages, this one uses an Ok dialog format instead of DoNotHide, and
      // carries the channel name between the parameter names and the module name.
      this.DialogFormat = DialogFormat.Ok;
      this.AddParameter(parameter1);
      this.AddParameter(parameter2);
      this.AddParameter(channelName);
      this.AddParameter(moduleName);
      this.AddParameter(constraint);
    }
  }
}
