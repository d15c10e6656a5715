// Stands in for the host program (HostCoreServer) so that the plugin can run without it:
// the working data model, the host's editable view of the consistent data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.HostCoreServer.HWSystem;

namespace torneTec.HostCoreServer
{
  /// <summary>
  /// An element of the working data model.
  /// </summary>
  public interface IWorkingElement
  {
    string Name { get; }

    IWorkingNode Parent { get; }

    IWorkingNode Root { get; }

    IConsistentElement ConsistentElement { get; }
  }

  /// <summary>
  /// A working value over a consistent value.
  /// </summary>
  public interface IWorkingValue : IWorkingElement
  {
    object Value { get; set; }

    bool ReadOnly { get; set; }

    string Unit { get; }

    new IConsistentValue ConsistentElement { get; }
  }

  /// <summary>
  /// A working node over a consistent node.
  /// </summary>
  public interface IWorkingNode : IWorkingElement, IEnumerable<IWorkingElement>
  {
    bool TryGetNode(string path, out IWorkingNode node);

    /// <summary>
    /// The element at the path, or null.
    /// </summary>
    IWorkingElement GetValue(string path);

    void FireCustomAction(HWSystemEnableDataModelEvents e);
  }

  /// <summary>
  /// A working node that mirrors the whole tree of a consistent node.
  /// </summary>
  public class WorkingNode : IWorkingNode
  {
    private readonly IConsistentNode consistentNode;
    private readonly List<IWorkingElement> children = new List<IWorkingElement>();

    public WorkingNode(IConsistentNode consistentNode)
      : this(consistentNode, null)
    {
    }

    private WorkingNode(IConsistentNode consistentNode, IWorkingNode parent)
    {
      this.consistentNode = consistentNode;
      Parent = parent;
      foreach (IConsistentElement child in consistentNode)
      {
        IConsistentNode childNode = child as IConsistentNode;
        children.Add(childNode != null ? new WorkingNode(childNode, this) : (IWorkingElement)new WorkingValue((IConsistentValue)child, this));
      }
    }

    public event EventHandler<HWSystemEnableDataModelEvents> CustomAction;

    public string Name
    {
      get { return consistentNode.Name; }
    }

    public IWorkingNode Parent { get; private set; }

    public IWorkingNode Root
    {
      get { return Parent == null ? this : Parent.Root; }
    }

    public IConsistentElement ConsistentElement
    {
      get { return consistentNode; }
    }

    public bool TryGetNode(string path, out IWorkingNode node)
    {
      node = GetValue(path) as IWorkingNode;
      return node != null;
    }

    public IWorkingElement GetValue(string path)
    {
      IWorkingElement element = this;
      foreach (string name in path.Split('\\'))
      {
        IWorkingNode node = element as IWorkingNode;
        element = node == null ? null : node.FirstOrDefault(child => child.Name == name);
      }
      return element;
    }

    public void FireCustomAction(HWSystemEnableDataModelEvents e)
    {
      if (CustomAction != null)
      {
        CustomAction(this, e);
      }
    }

    public IEnumerator<IWorkingElement> GetEnumerator()
    {
      return children.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  /// <summary>
  /// A working value; setting it runs the consistent value's actions with this as the sender.
  /// </summary>
  public class WorkingValue : IWorkingValue
  {
    private readonly IConsistentValue consistentValue;

    public WorkingValue(IConsistentValue consistentValue, IWorkingNode parent)
    {
      this.consistentValue = consistentValue;
      Parent = parent;
      ReadOnly = consistentValue.ReadOnly;
    }

    public string Name
    {
      get { return consistentValue.Name; }
    }

    public IWorkingNode Parent { get; private set; }

    public IWorkingNode Root
    {
      get { return Parent == null ? null : Parent.Root; }
    }

    public IConsistentValue ConsistentElement
    {
      get { return consistentValue; }
    }

    IConsistentElement IWorkingElement.ConsistentElement
    {
      get { return consistentValue; }
    }

    public object Value
    {
      get { return consistentValue.Value; }
      set
      {
        ((IConsistentValueInternal)consistentValue).SetValue(value);
        ((IConsistentValueInternal)consistentValue).RaiseActionEvent(this);
      }
    }

    public bool ReadOnly { get; set; }

    public string Unit
    {
      get { return consistentValue.Unit; }
    }
  }

  /// <summary>
  /// Display texts of data model elements.
  /// </summary>
  public static class DmDisplay
  {
    /// <summary>
    /// The element's display name.
    /// </summary>
    public static string getName(IWorkingElement element)
    {
      return element.Name;
    }
  }

  public enum CheckResultCode
  {
    Okay,
    Fault
  }

  /// <summary>
  /// A check attached to a consistent element and run on its working element.
  /// </summary>
  [Serializable]
  public abstract class CheckBase
  {
    protected CheckBase(IConsistentElement checkedConsistent, string[] references)
    {
      References = references;
      checkedConsistent.Checks.Add(this);
    }

    /// <summary>
    /// The paths of the checked values, below the checked node.
    /// </summary>
    public string[] References { get; private set; }

    public torneTec.Common.MessageHandler.IMessage LastCheckMessage { get; protected set; }

    public abstract CheckResultCode Check(IWorkingElement element);

    /// <summary>
    /// Resolves each reference below the checked working node.
    /// </summary>
    protected IWorkingElement[] GetWorkingReferences(IWorkingElement element)
    {
      return References.Select(reference => ((IWorkingNode)element).GetValue(reference)).ToArray();
    }
  }
}
