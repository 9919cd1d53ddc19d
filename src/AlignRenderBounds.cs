/*
 * Keeps the combined render bounds of this object and its children at their starting horizontal
 * centre by shifting the object's local x each frame to cancel any drift of that centre.
 */
using UnityEngine;

public class AlignRenderBounds : MonoBehaviour
{
	private Vector3 startPosition;

	private Vector3 startCenter;
    private void Start()
	{
		startPosition = transform.localPosition;
		Bounds bounds = default(Bounds);
		foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>(true))
		{
			bounds.Encapsulate(renderer.bounds);
		}
		startCenter = bounds.center;
	}

	private void Update()
	{
		Bounds bounds = default(Bounds);
		foreach (Renderer renderer in transform.GetComponentsInChildren<Renderer>(true))
		{
			bounds.Encapsulate(renderer.bounds);
		}
		// The object's own offset from its start is removed from the bounds centre, so only the
		// children's movement counts. For example, with start x 0, start centre 0 and the current
		// centre at 2, x becomes -2.
		Vector3 aligned = startPosition - (bounds.center - (transform.localPosition - startPosition) - startCenter);
		transform.localPosition = new Vector3(aligned.x, transform.localPosition.y, transform.localPosition.z);
	}
}
