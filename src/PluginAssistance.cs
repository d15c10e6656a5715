using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Helpers that map the core values of a data model tree to module memory and back.
  /// </summary>
  public static class PluginAssistance
  {
    /// <summary>
    /// The module's variant from its properties; 0 when it is missing.
    /// </summary>
    public static uint ExtractVariantNo(IConsistentNode properties)
    {
      IConsistentValue variant;
      if (properties != null && properties.TryGetValue("Variant", out variant))
      {
        return Convert.ToUInt32(variant.Value);
      }
      return 0;
    }

    /// <summary>
    /// One memory block per core value of the subtree, with its packed value or zero cells.
    /// </summary>
    public static RapidProMemoryBlock[] CumulateMemory(IConsistentElement element, bool packValues, ParameterAccessibility accessibility)
    {
      return CoreValues(element)
        .Where(value => accessibility == ParameterAccessibility.Readable || !value.ReadOnly)
        .Select(value => new RapidProMemoryBlock(value.Location, packValues ? value.PackValue() : new byte[value.CellBatch]))
        .ToArray();
    }

    /// <summary>
    /// Tidies each core value of the subtree whose cells lie inside one memory block.
    /// </summary>
    public static void UpdateSetupParameters(RapidProMemoryBlock[] memory, IConsistentNode node)
    {
      if (memory != null)
      {
        foreach (ICoreMemoryAllocation value in CoreValues(node))
        {
          UpdateValue(memory, value);
        }
      }
    }

    /// <summary>
    /// Tidies each core value directly in the working node whose cells lie inside one memory block.
    /// </summary>
    public static void UpdateMonitoringParameters(RapidProMemoryBlock[] memory, IWorkingNode node)
    {
      foreach (IWorkingValue value in node.OfType<IWorkingValue>())
      {
        ICoreMemoryAllocation coreValue = value.ConsistentElement as ICoreMemoryAllocation;
        if (coreValue != null)
        {
          UpdateValue(memory, coreValue);
        }
      }
    }

    /// <summary>
    /// Gives each core value of source, at the same path in target, source's value; missing ones are added.
    /// </summary>
    public static void SynchronizeCoreValues(IConsistentNode source, IConsistentNode target)
    {
      foreach (IConsistentElement element in source)
      {
        ICoreMemoryAllocation value = element as ICoreMemoryAllocation;
        IConsistentValue existing;
        if (element is IConsistentNode)
        {
          SynchronizeCoreValues((IConsistentNode)element, EnsureNode(target, element.Name));
        }
        else if (value != null && target.TryGetValue(value.Name, out existing))
        {
          ((IConsistentValueInternal)existing).SetValue(value.Value);
        }
        else if (value != null)
        {
          target.Add(value.Duplicate());
        }
      }
    }

    /// <summary>
    /// The node at the path below parent, with the nodes on the way created when missing.
    /// </summary>
    internal static IConsistentNode EnsureNode(IConsistentNode parent, string path)
    {
      foreach (string name in path.Split('\\'))
      {
        IConsistentNode child;
        if (!parent.TryGetNode(name, out child))
        {
          child = new ConsistentNode(name);
          parent.Add(child);
        }
        parent = child;
      }
      return parent;
    }

    private static IEnumerable<ICoreMemoryAllocation> CoreValues(IConsistentElement element)
    {
      IConsistentNode node = element as IConsistentNode;
      if (node != null)
      {
        return node.SelectMany(CoreValues);
      }
      ICoreMemoryAllocation value = element as ICoreMemoryAllocation;
      return value != null ? new[] { value } : Enumerable.Empty<ICoreMemoryAllocation>();
    }

    private static void UpdateValue(RapidProMemoryBlock[] memory, ICoreMemoryAllocation value)
    {
      foreach (RapidProMemoryBlock block in memory)
      {
        long offset = (long)value.Location.Address - block.Location.Address;
        if (offset >= 0 && offset + value.CellBatch <= block.Data.Length)
        {
          byte[] cells = new byte[value.CellBatch];
          Array.Copy(block.Data, offset, cells, 0, value.CellBatch);
          value.TidyValue(cells);
          return;
        }
      }
    }
  }
}
