using UnityEngine;
using DG.Tweening;

/// <summary>
/// A sparkle that flies from the gem to a glass and is gone on arrival.
/// </summary>
public class PrincessCelestia_SparkleTravel : MonoBehaviour
{
	public void TweenToPosition(Vector3 pos)
	{
		transform.DOMove(pos, 0.5f).SetEase(Ease.InQuad).OnComplete(()=> Destroy(gameObject));
	}
}
