using UnityEngine;
using DG.Tweening;

/// <summary>
/// World map. scrollPanel holds the map and its pins; zooming scales the panel and moves it so a
/// point in the panel's own space ends up at this object's centre.
/// </summary>
public class MapZoom : MonoBehaviour
{
	public Transform[] Trains;
	public Transform scrollPanel;

	/// <summary>
	/// Eases over 0.75 seconds, the time an accepted invite takes to fly to its pin. A new call
	/// replaces one still running. For example, the point (100, 50) at zoom 2 puts the panel at
	/// (-200, -100).
	/// </summary>
	public void ZoomToPointSmooth(Vector3 localPos, float zoom)
	{
		DOTween.Kill(scrollPanel);
		Vector3 target = new Vector3(-localPos.x * zoom, -localPos.y * zoom, scrollPanel.localPosition.z);
		scrollPanel.DOLocalMove(target, 0.75f).SetEase(Ease.OutCubic).SetId(scrollPanel);
		scrollPanel.DOScale(new Vector3(zoom, zoom, scrollPanel.localScale.z), 0.75f).SetEase(Ease.OutCubic).SetId(scrollPanel);
	}
}
