// Stand-in for the RageSpline vector shape component: keeps the fill colour; there is no mesh to rebuild.
using UnityEngine;

public class RageSpline : MonoBehaviour
{
    public Color fillColor1 = Color.white;

    public void SetFillColor1(Color color)
    {
        fillColor1 = color;
    }

    /// <summary>Rebuilds the shape's mesh from its settings; with no renderer there is nothing to build.</summary>
    public void RefreshMesh()
    {
    }
}
