namespace torneTec.HostCoreServer.HWSystem.Plugin
{
  /// <summary>
  /// A core value pairs a pack modifier, which turns the user type into the hardware type, with a
  /// tidy modifier for the reverse.
  /// </summary>
  public interface IConsistentCoreValue<UserType, HardwareType>
       : IConsistentValue, ICoreMemoryAllocation, ICoreParameterInformation
  {
    /// <summary>
    /// ModifyMethod to convert the user data to the internal data type
    /// </summary>
    ModifyMethod<UserType, HardwareType> PackModifier { get; }

    /// <summary>
    /// ModifyMethod to convert the internal data to the user data type
    /// </summary>
    ModifyMethod<HardwareType, UserType> TidyModifier { get; }
  }

  /// <summary>
  /// This delegate is used to convert input values into output values
  /// </summary>
  /// <param name="input"></param>
  /// <param name="output"></param>
  /// <param name="actualValue"></param>
  /// <typeparam name="InputType"></typeparam>
  /// <typeparam name="OutputType"></typeparam>
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification = " The OutputType is not defined yet. I.e. it can be a simple value type or a reference type which has to be manipulated internal.")]
  public delegate void ModifyMethod<InputType, OutputType>
    (InputType input, ref OutputType output, IConsistentValue actualValue);

}
