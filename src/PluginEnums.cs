/*
 * Declares enumerations for core value conversion kinds, parameter ownership, signal sense and
 * string label kinds.
 */
using torneTec.HostCoreServer.HWSystem.Plugin.Messages;
using global::System;
using global::System.Collections.Generic;
using global::System.Reflection;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// Each member pairs a user-side type with its memory form, numbered explicitly from None at zero
  /// up to fourteen.
  /// </summary>
  public enum ConsistentCoreValueType
  {
    None = 0,

    CoreValueInt32ToByte = 1,

    CoreValueInt32ToByteArray = 2,

    CoreValueInt32ArrayToByteArray = 3,

    CoreValueDoubleToByte = 4,

    CoreValueDoubleToByteArray = 5,

    CoreValueDoubleArrayToByteArray = 6,

    CoreValueStringToByte = 7,

    CoreValueStringToByteArray = 8,

    CoreValueStringArrayToByteArray = 9,

    CoreValueUInt64ToByte = 10,

    CoreValueUInt64ToByteArray = 11,

    CoreValueUInt64ArrayToByteArray = 12,

    CoreValueBoolToByte = 13,

    CoreValueBoolArrayToByteArray = 14,
  };

  public enum ParameterOwner
  {
    Module,
    Channels
  }

  public enum PluginSignalSense
  {
    DigIn,

    DigOut,

    Analog
  }

  public enum PluginStringLabel
  {
    HWT,

    Name,

    Desc
  }
}
