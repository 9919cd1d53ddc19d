/*
 * Holds only a pony name and an Animating flag; it has no behaviour.
 */
using UnityEngine;
using DG.Tweening;

public class Twilight_Book : MonoBehaviour {
	
	public string AssociatedPony;
	
	public bool Animating;
}
