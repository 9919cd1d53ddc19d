// Stand-in for the TouchScript gestures namespace: the game only names the namespace in a `using` line.
namespace TouchScript.Gestures
{
    /// <summary>An empty namespace leaves no trace in the built library; one type keeps it there for the `using`.</summary>
    internal static class NamespaceMarker
    {
    }
}
