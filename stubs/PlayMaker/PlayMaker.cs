// Stand-in for the PlayMaker plug-in's namespace: the game only names the namespace in a `using` line.
namespace HutongGames.PlayMaker
{
    /// <summary>An empty namespace leaves no trace in the built library; one type keeps it there for the `using`.</summary>
    internal static class NamespaceMarker
    {
    }
}
