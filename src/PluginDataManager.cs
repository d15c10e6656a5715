/*
 * Builds a module's configuration tree from two XML files next to the assembly, named after the
 * identifier. A setup is found by variant number and then by name. Its Parameter entries become
 * core values, created by reflection with pack and tidy modifiers named as Class.Method.
 * Channel-owned entries are repeated under each Channel N node, with addresses shifted by
 * ChannelStride. Resource texts are written into the module properties, and inversion pins into
 * ConfigData as switches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Xml.Linq;
using torneTec.HostCoreServer.DataModelActions;
using torneTec.HostCoreServer.HWSystem.Plugin.Messages;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Builds a module's parameters, structure and texts from its data files and resources.
  /// </summary>
  public class PluginDataManager
  {
    /// <summary>
    /// Keys with this prefix are never written themselves; in a single unit, SigRearSU_X only
    /// replaces the text of SigRear_X.
    /// </summary>
    private const string SingleUnitPrefix = "SigRearSU_";
    private const string RearPrefix = "SigRear_";

    private readonly string identifier;
    private readonly ResourceManager resources;
    private readonly XElement configuration;
    private readonly XElement inOutCircuit;

    public PluginDataManager(string identifier, ResourceManager resources)
    {
      this.identifier = identifier;
      this.resources = resources;
      // Both documents are loaded once here. A missing or malformed file leaves null, so FindSetup
      // and FindVariant return null and the setup methods add nothing.
      configuration = LoadDataFile(FileType.Configuration);
      inOutCircuit = LoadDataFile(FileType.InOutCircuit);
    }

    /// <summary>
    /// Adds the setup's module parameters to node and its channel parameters to node\Channel N.
    /// </summary>
    public void AttachParameters(IConsistentNode node, string setup, uint variant)
    {
      AttachParameters(node, setup, null, variant);
    }

    /// <summary>
    /// Adds the setup's parameters to node\nodeName and node\Channel N\nodeName.
    /// </summary>
    public void AttachParameters(IConsistentNode node, string setup, string nodeName, uint variant)
    {
      XElement setupData = FindSetup(setup, variant);
      // An unknown variant or setup adds nothing.
      if (setupData == null)
      {
        return;
      }

      AttachOwnedParameters(node, nodeName, setupData, ParameterOwner.Module, 0);
      // Channel N's parameters sit at their addresses plus (N-1)*stride; for example, stride 16
      // puts channel 3 at +32. Without the attribute the stride is 0, so every channel uses the
      // same addresses.
      int stride = (int?)setupData.Attribute("ChannelStride") ?? 0;
      for (int channel = 1; channel <= ChannelCount(variant); channel++)
      {
        // With nodeName "Sub", channel 2 goes to "Channel 2\Sub".
        string channelPath = "Channel " + channel + (nodeName == null ? "" : "\\" + nodeName);
        AttachOwnedParameters(node, channelPath, setupData, ParameterOwner.Channels, (channel - 1) * stride);
      }
    }

    /// <summary>
    /// A new node named after the setup, with its parameters.
    /// </summary>
    public IConsistentNode GenerateParameters(string setup, uint variant)
    {
      IConsistentNode node = new ConsistentNode(setup);
      AttachParameters(node, setup, variant);
      return node;
    }

    /// <summary>
    /// The memory map of the setup's parameters, without values.
    /// </summary>
    public RapidProMemoryBlock[] GenerateMemoryMap(string setup, ParameterAccessibility accessibility, uint variant)
    {
      // Without packing, each value yields zero cells of its cell count. Read-only values are left
      // out unless the accessibility is Readable.
      return PluginAssistance.CumulateMemory(GenerateParameters(setup, variant), false, accessibility);
    }

    /// <summary>
    /// The node parent\nodeName, with a Channel N node per channel when the setup has channel parameters.
    /// </summary>
    public IConsistentNode EnsureSetupStructure(IConsistentNode parent, string nodeName, string setup, uint variant)
    {
      IConsistentNode node = PluginAssistance.EnsureNode(parent, nodeName);
      XElement setupData = FindSetup(setup, variant);
      // Owned counts Check entries as well as Parameter entries, so a setup with only channel
      // checks still gets channel nodes.
      if (setupData != null && Owned(setupData, ParameterOwner.Channels).Any())
      {
        for (int channel = 1; channel <= ChannelCount(variant); channel++)
        {
          PluginAssistance.EnsureNode(node, "Channel " + channel);
        }
      }
      return node;
    }

    /// <summary>
    /// Ensures the setup structure and stamps the migrate info on its node.
    /// </summary>
    public IConsistentNode EnsureVersionSetupStructure(IConsistentNode parent, string nodeName, string setup, uint variant, NodeMigrateInfo migrateInfo)
    {
      IConsistentNode node = EnsureSetupStructure(parent, nodeName, setup, variant);
      // The version is stored as a read-only value named by migrateInfo and is overwritten on
      // later calls.
      SetOrAddValue(node, migrateInfo.Name, migrateInfo.Version);
      return node;
    }

    /// <summary>
    /// Stamps the module's migrate version on the config data and the channel's on each channel node.
    /// </summary>
    public static void UpdateConfigMigrateVersion(IModuleBlock moduleBlock, PluginMigrateTable migrateTable)
    {
      SetOrAddValue(moduleBlock.ConfigData, migrateTable.Module.Name, migrateTable.Module.Version);
      // Only direct child nodes of ConfigData whose names start with "Channel" get the channel
      // version; the match is case-sensitive.
      foreach (IConsistentNode channel in moduleBlock.ConfigData.OfType<IConsistentNode>().Where(node => node.Name.StartsWith("Channel", StringComparison.Ordinal)).ToList())
      {
        SetOrAddValue(channel, migrateTable.Channel.Name, migrateTable.Channel.Version);
      }
    }

    /// <summary>
    /// Writes each text of the resources into the module's properties; in a single unit the
    /// SigRearSU_ texts take the place of their SigRear_ twins.
    /// </summary>
    public void UpdatePluginTextValues(IModuleBlock moduleBlock, bool isSingleUnit)
    {
      foreach (DictionaryEntry entry in resources.GetResourceSet(CultureInfo.InvariantCulture, true, true))
      {
        string key = (string)entry.Key;
        string text = (string)entry.Value;
        if (key.StartsWith(SingleUnitPrefix, StringComparison.Ordinal))
        {
          continue;
        }
        if (isSingleUnit && key.StartsWith(RearPrefix, StringComparison.Ordinal))
        {
          // GetString returns null when the SU twin is missing, so the rear text is kept.
          text = resources.GetString(SingleUnitPrefix + key.Substring(RearPrefix.Length), CultureInfo.InvariantCulture) ?? text;
        }
        // Each text becomes a read-only property under its key, or replaces an existing one.
        SetOrAddValue(moduleBlock.Properties, key, text);
      }
    }

    /// <summary>
    /// Adds a signal inversion switch for each invertible pin of the variant.
    /// </summary>
    public void UpdateInversionAccess(IModuleBlock moduleBlock, uint variant)
    {
      XElement variantData = FindVariant(inOutCircuit, variant);
      if (variantData == null)
      {
        return;
      }

      foreach (XElement inversion in variantData.Elements("Inversion"))
      {
        // A missing Pin attribute throws on the uint conversion.
        uint pin = (uint)inversion.Attribute("Pin");
        // The Signal Inversion node is created only when the variant has at least one Inversion
        // entry.
        IConsistentNode node = PluginAssistance.EnsureNode(moduleBlock.ConfigData, "Signal Inversion");
        IConsistentValue access = new ConsistentSignalInversionAccess("Pin " + pin, moduleBlock.ModulePosition.Slot, pin);
        // Contains compares names, so a pin that is already present keeps its existing switch and
        // setting.
        if (!node.Contains(access))
        {
          node.Add(access);
        }
      }
    }

    private XElement LoadDataFile(FileType fileType)
    {
      // For example, identifier DS1664 reads DS1664_Configuration.xml from the assembly's
      // directory.
      string path = Path.Combine(Path.GetDirectoryName(typeof(PluginDataManager).Assembly.Location), identifier + "_" + fileType + ".xml");
      try
      {
        return XDocument.Load(path).Root;
      }
      catch (Exception exception) when (exception is IOException || exception is XmlException)
      {
        // IO and XML errors are reported through the shared handler, which is then released; other
        // exceptions propagate.
        ModulePluginMessageHandler.GetInstance().SubmitMessage(new CorruptXmlFileFound(identifier), null, null);
        ModulePluginMessageHandler.ReleaseInstance();
        return null;
      }
    }

    private static XElement FindVariant(XElement data, uint variant)
    {
      return data == null ? null : data.Elements("Variant").FirstOrDefault(element => (uint)element.Attribute("Number") == variant);
    }

    private XElement FindSetup(string setup, uint variant)
    {
      XElement variantData = FindVariant(configuration, variant);
      return variantData == null ? null : variantData.Elements("Setup").FirstOrDefault(element => (string)element.Attribute("Name") == setup);
    }

    private int ChannelCount(uint variant)
    {
      // Called only after FindSetup has found the variant. A missing Channels attribute means no
      // channels.
      return (int?)FindVariant(configuration, variant).Attribute("Channels") ?? 0;
    }

    /// <summary>
    /// The setup's parameter and check entries of the owner; Module is the default.
    /// </summary>
    private static IEnumerable<XElement> Owned(XElement setupData, ParameterOwner owner)
    {
      // Entries are matched by the Owner attribute against the enum name, whatever their element
      // name.
      return setupData.Elements().Where(element => ((string)element.Attribute("Owner") ?? "Module") == owner.ToString());
    }

    private static void AttachOwnedParameters(IConsistentNode node, string path, XElement setupData, ParameterOwner owner, int relativePlacement)
    {
      List<XElement> owned = Owned(setupData, owner).ToList();
      // Returning here keeps an owner with no entries from creating an empty node at the path.
      if (owned.Count == 0)
      {
        return;
      }

      IConsistentNode target = path == null ? node : PluginAssistance.EnsureNode(node, path);
      foreach (XElement parameter in owned.Where(element => element.Name == "Parameter"))
      {
        // The template from the XML is dropped; each channel gets its own copy at its shifted
        // address.
        ICoreMemoryAllocation value = CreateCoreValue(parameter).Duplicate(relativePlacement);
        // A name already present keeps its existing value, so repeated calls neither replace
        // values nor subscribe actions twice.
        if (!target.Contains(value))
        {
          target.Add(value);
          foreach (string action in Names(parameter, "Action"))
          {
            // Action lists static Class.Method handlers separated by ';'; CreateDelegate throws
            // when a method's signature does not fit EventHandler<ActionEventArgs>.
            value.ActionEvent += (EventHandler<ActionEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<ActionEventArgs>), FindMethod(action));
          }
        }
      }

      foreach (XElement check in owned.Where(element => element.Name == "Check"))
      {
        Type checkerType = PluginType((string)check.Attribute("Type"));
        string[] references = Names(check, "References");
        // A check is skipped when target already holds one of the same type with the same
        // references in the same order.
        if (!target.Checks.Any(existing => existing.GetType() == checkerType && existing.References.SequenceEqual(references)))
        {
          // The check is created with the node and the reference names as constructor arguments;
          // this method does not keep the instance.
          Activator.CreateInstance(checkerType, target, references);
        }
      }
    }

    private static ICoreMemoryAllocation CreateCoreValue(XElement parameter)
    {
      // Type must be a member name of ConsistentCoreValueType; any other text throws.
      ConsistentCoreValueType valueType = (ConsistentCoreValueType)Enum.Parse(typeof(ConsistentCoreValueType), (string)parameter.Attribute("Type"));
      Type[] types = CoreValueTypes(valueType);
      string items = (string)parameter.Attribute("Items");
      // The arguments follow the ConsistentCoreValue constructor. Unit defaults to "" and ReadOnly
      // to false. Value is converted from text with invariant culture, and Items separated by ';'
      // become the range. Pack converts the user type to the hardware type and Tidy the reverse.
      return (ICoreMemoryAllocation)Activator.CreateInstance(typeof(ConsistentCoreValue<,>).MakeGenericType(types),
        (string)parameter.Attribute("Name"),
        (string)parameter.Attribute("Unit") ?? "",
        (bool?)parameter.Attribute("ReadOnly") ?? false,
        Convert.ChangeType((string)parameter.Attribute("Value"), types[0], CultureInfo.InvariantCulture),
        items == null ? null : new ItemRange(items.Split(';')),
        valueType,
        new RapidProMemoryBlockLocation((uint)parameter.Attribute("Location")),
        (uint)parameter.Attribute("Cells"),
        Delegate.CreateDelegate(typeof(ModifyMethod<,>).MakeGenericType(types[0], types[1]), FindMethod((string)parameter.Attribute("Pack"))),
        Delegate.CreateDelegate(typeof(ModifyMethod<,>).MakeGenericType(types[1], types[0]), FindMethod((string)parameter.Attribute("Tidy"))));
    }

    /// <summary>
    /// The user type and the hardware type of a core value type.
    /// </summary>
    private static Type[] CoreValueTypes(ConsistentCoreValueType valueType)
    {
      switch (valueType)
      {
        case ConsistentCoreValueType.CoreValueStringToByte:
          return new[] { typeof(string), typeof(byte) };
        case ConsistentCoreValueType.CoreValueDoubleToByteArray:
          return new[] { typeof(double), typeof(byte[]) };
        default:
          // Only string-to-byte and double-to-byte-array values are supported.
          throw new NotSupportedException(valueType.ToString());
      }
    }

    private static string[] Names(XElement element, string attribute)
    {
      string names = (string)element.Attribute(attribute);
      // A missing attribute gives no names; "a;b" gives two.
      return names == null ? new string[0] : names.Split(';');
    }

    /// <summary>
    /// A class of the plugin namespace by its name.
    /// </summary>
    private static Type PluginType(string name)
    {
      // An unknown class name throws instead of returning null.
      return typeof(PluginDataManager).Assembly.GetType(typeof(PluginDataManager).Namespace + "." + name, true);
    }

    /// <summary>
    /// A static method named as Class.Method.
    /// </summary>
    private static MethodInfo FindMethod(string name)
    {
      // The text is split at the last dot, so "CommonModifier.PackStringItem" finds PackStringItem
      // on CommonModifier.
      int dot = name.LastIndexOf('.');
      return PluginType(name.Substring(0, dot)).GetMethod(name.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
    }

    /// <summary>
    /// Sets the value of the name in node, or adds it as a read-only value.
    /// </summary>
    private static void SetOrAddValue(IConsistentNode node, string name, object value)
    {
      IConsistentValue existing;
      // An existing value is set without raising its action event; otherwise a visible, read-only
      // value is added.
      if (node.TryGetValue(name, out existing))
      {
        ((IConsistentValueInternal)existing).SetValue(value);
      }
      else
      {
        node.Add(new ConsistentValue(name, "", true, true, value, null));
      }
    }
  }
}
