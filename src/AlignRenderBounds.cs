using UnityEngine;

/// <summary>
/// Keeps the combined render bounds of the children horizontally fixed at their starting spot by
/// shifting this object in x.
/// </summary>
public class AlignRenderBounds : MonoBehaviour
{
	private Vector3 centerX;

	private Vector3 centerOffset;
    private void Start()
	{
		centerX = transform.localPosition;
		// A default Bounds starts at the origin, so the origin is always inside the result.
		Bounds bounds = default(Bounds);
		Renderer[] componentsInChildren = transform.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in componentsInChildren)
		{
			bounds.Encapsulate(renderer.bounds);
		}
		centerOffset = bounds.center;
	}

	private void Update()
	{
		Bounds bounds = default(Bounds);
		Renderer[] componentsInChildren = transform.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in componentsInChildren)
		{
			bounds.Encapsulate(renderer.bounds);
		}
		// If the content's centre moved by +2 in x, the object moves by -2 from its start. For
		// example, a start of 5 gives 3.
		Vector3 vector = centerX - (bounds.center - (transform.localPosition - centerX) - centerOffset);
		transform.localPosition = new Vector3(vector.x, transform.localPosition.y, transform.localPosition.z);
	}
}
