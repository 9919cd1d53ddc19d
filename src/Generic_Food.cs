/*
 * Stores a pony name and an animating flag, and in the editor draws cyan wire spheres of Radius at
 * each grandchild's position.
 */
using UnityEngine;
using DG.Tweening;

public class Generic_Food : MonoBehaviour
{
  public string AssociatedPony;
  public bool Animating;

  public float Radius;
  void OnDrawGizmos()
  {
    Gizmos.color= Color.cyan;
    foreach (Transform child in transform)
    {
      foreach (Transform grandChild in child)
      {
        Gizmos.DrawWireSphere(grandChild.position,Radius);
      }
    }
  }
}
