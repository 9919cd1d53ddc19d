/*
 * Each frame, draws a two-point line at depth 50 from this object to Linked; once Linked is gone,
 * it removes the LineRenderer and itself.
 */
using UnityEngine;

public class DrawThread : MonoBehaviour {
	
	public Transform Linked;
	LineRenderer line;
	
	void Start()
	{
		line = GetComponent<LineRenderer>();
	}
	
	void Update () {
		if(Linked == null)
		{
			Destroy(line);
			Destroy(this);
			return;
		}
		
		line.SetPosition(0, new Vector3(transform.position.x, transform.position.y, 50));
		line.SetPosition(1, new Vector3(Linked.position.x, Linked.position.y, 50));
	}
}
