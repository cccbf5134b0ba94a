namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the attributed type is to be embedded in consuming assemblies.
    /// </summary>
    [System.Diagnostics.Conditional("COMPILERSERVICES_UNIT_TESTS")]
    [System.AttributeUsage(
        System.AttributeTargets.Class | System.AttributeTargets.Delegate | System.AttributeTargets.Enum |
        System.AttributeTargets.Interface | System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
