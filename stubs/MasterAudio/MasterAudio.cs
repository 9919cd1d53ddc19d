// Stand-in for the Master Audio plug-in's namespace: the game only names the namespace in a `using` line.
namespace DarkTonic.MasterAudio
{
    /// <summary>An empty namespace leaves no trace in the built library; one type keeps it there for the `using`.</summary>
    internal static class NamespaceMarker
    {
    }
}
