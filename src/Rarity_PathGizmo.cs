/*
 * Draws an editor gizmo for a path: a red 10-unit wire cube on each child and lines joining the
 * children in order; GetChild(0) needs at least one child.
 */
using UnityEngine;

public class Rarity_PathGizmo : MonoBehaviour
{

    public Rarity_PathGizmo()
    {

    }

    void OnDrawGizmos(){
        Gizmos.color = Color.red;

        Vector3 previousPoint = transform.GetChild(0).position;

        foreach(Transform t in transform){
            Gizmos.DrawWireCube(t.position, Vector3.one * 10f);
            Gizmos.DrawLine(previousPoint, t.position);
            previousPoint = t.position;
        }
    }
}
