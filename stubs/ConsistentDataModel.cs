// Stands in for the host program (HostCoreServer) so that the plugin can run without it:
// the consistent data model, the stored tree of nodes and values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using torneTec.HostCoreServer.DataModelActions;

namespace torneTec.HostCoreServer
{
  /// <summary>
  /// An element of the consistent data model.
  /// </summary>
  public interface IConsistentElement
  {
    string Name { get; }

    IConsistentNode Parent { get; }

    /// <summary>
    /// The topmost ancestor, or the element itself.
    /// </summary>
    IConsistentElement Root { get; }

    /// <summary>
    /// The checks attached to the element.
    /// </summary>
    IList<CheckBase> Checks { get; }
  }

  /// <summary>
  /// A value of the consistent data model.
  /// </summary>
  public interface IConsistentValue : IConsistentElement
  {
    object Value { get; }

    string Unit { get; }

    bool ReadOnly { get; }

    IRange Range { get; }

    event EventHandler<ActionEventArgs> ActionEvent;
  }

  /// <summary>
  /// Value access for the host and its plugins.
  /// </summary>
  public interface IConsistentValueInternal
  {
    /// <summary>
    /// Sets the value and raises nothing.
    /// </summary>
    void SetValue(object value);

    /// <summary>
    /// Raises ActionEvent with the given sender.
    /// </summary>
    void RaiseActionEvent(object sender);
  }

  /// <summary>
  /// A node of the consistent data model; paths are names joined by a backslash.
  /// </summary>
  public interface IConsistentNode : IConsistentElement, IEnumerable<IConsistentElement>
  {
    /// <summary>
    /// Whether the node holds an element of the same name.
    /// </summary>
    bool Contains(IConsistentElement element);

    void Add(IConsistentElement element);

    bool TryGetValue(string path, out IConsistentValue value);

    bool TryGetNode(string path, out IConsistentNode node);
  }

  /// <summary>
  /// The allowed values of a value.
  /// </summary>
  public interface IRange
  {
    IList<string> Items { get; }
  }

  /// <summary>
  /// A range of string items.
  /// </summary>
  public class ItemRange : IRange
  {
    public ItemRange(IEnumerable<string> items)
    {
      Items = new List<string>(items);
    }

    public IList<string> Items { get; private set; }
  }

  /// <summary>
  /// Name, parent and checks shared by consistent values and nodes.
  /// </summary>
  public abstract class ConsistentElement : IConsistentElement
  {
    private readonly List<CheckBase> checks = new List<CheckBase>();

    public string Name { get; protected set; }

    public IConsistentNode Parent { get; internal set; }

    public IConsistentElement Root
    {
      get { return Parent == null ? this : Parent.Root; }
    }

    public IList<CheckBase> Checks
    {
      get { return checks; }
    }
  }

  /// <summary>
  /// A value of the consistent data model.
  /// </summary>
  public class ConsistentValue : ConsistentElement, IConsistentValue, IConsistentValueInternal
  {
    private object value;

    public ConsistentValue(string name, string unit, bool visible, bool readOnly, object value, IRange range)
    {
      Name = name;
      Unit = unit;
      ReadOnly = readOnly;
      this.value = value;
      Range = range;
    }

    public event EventHandler<ActionEventArgs> ActionEvent;

    public object Value
    {
      get { return value; }
    }

    public string Unit { get; private set; }

    public bool ReadOnly { get; protected set; }

    public IRange Range { get; private set; }

    public void SetValue(object value)
    {
      this.value = value;
    }

    public void RaiseActionEvent(object sender)
    {
      if (ActionEvent != null)
      {
        ActionEvent(sender, new ActionEventArgs());
      }
    }
  }

  /// <summary>
  /// A node of the consistent data model.
  /// </summary>
  public class ConsistentNode : ConsistentElement, IConsistentNode
  {
    private readonly List<IConsistentElement> children = new List<IConsistentElement>();

    public ConsistentNode(string name)
    {
      Name = name;
    }

    public bool Contains(IConsistentElement element)
    {
      return children.Any(child => child.Name == element.Name);
    }

    public void Add(IConsistentElement element)
    {
      ((ConsistentElement)element).Parent = this;
      children.Add(element);
    }

    public bool TryGetValue(string path, out IConsistentValue value)
    {
      value = Find(path) as IConsistentValue;
      return value != null;
    }

    public bool TryGetNode(string path, out IConsistentNode node)
    {
      node = Find(path) as IConsistentNode;
      return node != null;
    }

    public IEnumerator<IConsistentElement> GetEnumerator()
    {
      return children.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private IConsistentElement Find(string path)
    {
      IConsistentElement element = this;
      foreach (string name in path.Split('\\'))
      {
        IConsistentNode node = element as IConsistentNode;
        element = node == null ? null : node.FirstOrDefault(child => child.Name == name);
      }
      return element;
    }
  }
}
