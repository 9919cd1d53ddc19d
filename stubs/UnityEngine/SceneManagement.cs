// Stand-in for the engine's scene management namespace: the game only names the namespace in a `using` line.
namespace UnityEngine.SceneManagement
{
    /// <summary>An empty namespace leaves no trace in the built library; one type keeps it there for the `using`.</summary>
    internal static class NamespaceMarker
    {
    }
}
