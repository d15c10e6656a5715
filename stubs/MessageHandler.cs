// Stands in for the host program (HostCoreServer) so that the plugin can run without it:
// the messages that the plugin submits.
using System.Collections.Generic;

namespace torneTec.Common.MessageHandler
{
  public enum Severity
  {
    Critical
  }

  public enum MessageSeverity
  {
    Critical
  }

  public enum DialogFormat
  {
    Ok,
    DoNotHide
  }

  public interface IMessage
  {
    string Text { get; }
  }

  /// <summary>
  /// A numbered message with its parameters.
  /// </summary>
  public abstract class BaseMessage : IMessage
  {
    private readonly Severity severity;
    private readonly List<object> parameters = new List<object>();

    protected BaseMessage(Severity severity)
    {
      this.severity = severity;
    }

    public string ModuleName { get; set; }

    public int MainModuleNumber { get; set; }

    public int SubModuleNumber { get; set; }

    public int MessageCode { get; set; }

    public DialogFormat DialogFormat { get; set; }

    /// <summary>
    /// Module, numbers, severity and the parameters in order.
    /// </summary>
    public string Text
    {
      get
      {
        return string.Format("{0} {1}/{2}/{3} {4}: {5}", ModuleName, MainModuleNumber, SubModuleNumber, MessageCode, severity, string.Join("; ", parameters));
      }
    }

    protected void AddParameter(object parameter)
    {
      parameters.Add(parameter);
    }
  }
}
