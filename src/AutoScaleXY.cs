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
		tk2dSprite component = GetComponent<tk2dSprite>();
		component.scale = Vector3.one;
		// Extents are half-sizes, so the larger side ends up 2 × AutoScaleSize across.
		float num = AutoScaleSize / component.GetBounds().extents.x;
		float num2 = AutoScaleSize / component.GetBounds().extents.y;
		// Uses the smaller factor so the sprite fits inside the box. forceX always fits the width
		// instead.
		if (num < num2 || forceX)
		{
			component.scale = new Vector3(num, num, 1f);
		}
		else
		{
			component.scale = new Vector3(num2, num2, 1f);
		}
	}
}
