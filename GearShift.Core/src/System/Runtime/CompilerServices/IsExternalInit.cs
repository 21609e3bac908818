namespace System.Runtime.CompilerServices
{
    /// <summary>Embedded marker attribute.</summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class IsExternalInit : Attribute
    {
    }
}
