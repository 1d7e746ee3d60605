// Stand-in for the maker's CPFormsControlsLib: namespace CPFormsControlsLib.Config (imported by the program, nothing used from it).
namespace CPFormsControlsLib.Config
{
    /// <summary>
    /// Placeholder so that the namespace exists; the program imports it but uses none of its
    /// types.
    /// </summary>
    public static class CPFormsControlsLibConfigNamespace
    {
    }
}
