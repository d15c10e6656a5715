/*
 * Runs one module plugin from the command line and prints what it produces. The arguments are read
 * first: --variant sets the module variant, --single-unit marks a single unit, and every other
 * argument is kept as a PATH=VALUE setting. A module block at slot 1 is built with that position
 * and a Variant property, and the plugin initialises it. The settings are then applied to a
 * working tree over the block's configuration data. Finally the checks are run over that tree, the
 * tree is printed, and the plugin's conversion of the configuration into module memory blocks is
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Plugin;

namespace Example
{
  /// <summary>
  /// Does the host's part: loads the plugin for one module, sets values and shows the result.
  /// Usage: [--variant N] [--single-unit] [PATH=VALUE ...]
  /// </summary>
  public static class Program
  {
    public static void Main(string[] args)
    {
      uint variant = 1;
      bool singleUnit = false;
      List<string> settings = new List<string>();
      for (int i = 0; i < args.Length; i++)
      {
        if (args[i] == "--variant")
        {
          // The pre-increment takes the next argument as the number, so "--variant 3" sets 3; a
          // missing or non-numeric number throws.
          variant = uint.Parse(args[++i], CultureInfo.InvariantCulture);
        }
        else if (args[i] == "--single-unit")
        {
          singleUnit = true;
        }
        else
        {
          settings.Add(args[i]);
        }
      }

      ModuleBlock moduleBlock = new ModuleBlock(new ModulePosition { Slot = 1, Variant = variant, IsSingleUnit = singleUnit });
      // The variant is stored under the name that PluginAssistance.ExtractVariantNo looks up, as a
      // read-only value.
      moduleBlock.Properties.Add(new ConsistentValue("Variant", "", true, true, variant, null));

      IHWModulePlugin plugin = new DS1664Plugin();
      Console.WriteLine("RequiredVersion: " + plugin.RequiredVersion);
      plugin.InitConfigElement(moduleBlock);

      // ConfigData starts empty in ModuleBlock, so the settings can only find values that the
      // plugin added during InitConfigElement.
      WorkingNode root = new WorkingNode(moduleBlock.ConfigData);
      foreach (string setting in settings)
      {
        // The path is the text before the first '=' and the new value is the rest; an argument
        // with no '=' is reported like an unknown path.
        int split = setting.IndexOf('=');
        IWorkingValue value = split < 0 ? null : root.GetValue(setting.Substring(0, split)) as IWorkingValue;
        if (value == null)
        {
          Console.WriteLine("No value at " + setting);
          continue;
        }
        // The text is converted to the runtime type of the current value with invariant culture,
        // so a double takes "2.5" with a dot.
        value.Value = Convert.ChangeType(setting.Substring(split + 1), value.Value.GetType(), CultureInfo.InvariantCulture);
      }

      Console.WriteLine("Checks:");
      RunChecks(root, "");
      Console.WriteLine("ConfigData:");
      PrintTree(root, "");
      Console.WriteLine("Module memory:");
      foreach (RapidProMemoryBlock block in plugin.ConvertConfigParametersToModuleMem(moduleBlock.ConfigData))
      {
        // Each block is printed as its address and its bytes in hyphenated hex, for example "16:
        // 01-00".
        Console.WriteLine(block.Location.Address + ": " + BitConverter.ToString(block.Data));
      }
    }

    /// <summary>
    /// Prints each check of the node with its path, checker type, references joined by ';', result
    /// and message text, then recurses into child nodes only; checks attached to values are not
    /// run.
    /// </summary>
    private static void RunChecks(IWorkingNode node, string path)
    {
      foreach (CheckBase check in node.ConsistentElement.Checks)
      {
        CheckResultCode result = check.Check(node);
        Console.WriteLine("  {0}{1} {2}: {3} {4}", path, check.GetType().Name, string.Join(";", check.References), result,
          check.LastCheckMessage == null ? "" : check.LastCheckMessage.Text);
      }
      foreach (IWorkingElement child in node)
      {
        if (child is IWorkingNode)
        {
          RunChecks((IWorkingNode)child, path + child.Name + "\\");
        }
      }
    }

    /// <summary>
    /// Any child that is not a value is treated as a node. Each value prints as, for example,
    /// "Channel 1\Gain = 2.5 V", and TrimEnd drops the trailing space when the unit is empty.
    /// </summary>
    private static void PrintTree(IWorkingNode node, string path)
    {
      foreach (IWorkingElement child in node)
      {
        IWorkingValue value = child as IWorkingValue;
        if (value == null)
        {
          PrintTree((IWorkingNode)child, path + child.Name + "\\");
        }
        else
        {
          Console.WriteLine("  {0}{1} = {2}{3}", path, value.Name, (Convert.ToString(value.Value, CultureInfo.InvariantCulture) + " " + value.Unit).TrimEnd(),
            value.ReadOnly ? " [read-only]" : "");
        }
      }
    }
  }
}
