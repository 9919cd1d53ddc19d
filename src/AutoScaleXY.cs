/*
 * Each time the object is enabled, scales its tk2dSprite uniformly so that its larger half-extent
 * equals AutoScaleSize, keeping the aspect ratio.
 */
using UnityEngine;

public class AutoScaleXY : MonoBehaviour
{
	public float AutoScaleSize = 75f;
	public bool forceX;
    private void OnEnable()
	{
		ScaleTexture();
	}

	public void ScaleTexture()
	{
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		sprite.scale = Vector3.one;
		float scaleX = AutoScaleSize / sprite.GetBounds().extents.x;
		float scaleY = AutoScaleSize / sprite.GetBounds().extents.y;
		// The smaller factor keeps both half-extents within AutoScaleSize, and forceX always takes
		// the x factor.
		if (scaleX < scaleY || forceX)
		{
			sprite.scale = new Vector3(scaleX, scaleX, 1f);
		}
		else
		{
			sprite.scale = new Vector3(scaleY, scaleY, 1f);
		}
	}
}
