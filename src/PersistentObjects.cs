/*
 * Holds two small per-frame helpers: DrawRope stretches a line from its object to a linked
 * transform, and OffsetShadow keeps its object at a fixed x,y offset from its parent.
 */
using UnityEngine;

public class DrawRope : MonoBehaviour {
	public Transform Linked;
	LineRenderer line;
	
	// Use this for initialization
	void Start () {
		line = GetComponent<LineRenderer>();
	}
	
	void Update(){
		// Once the linked object is gone, the line and this component remove themselves instead of
		// drawing further.
		if(Linked == null){
			Destroy(line);
			Destroy(this);
			return;
		}
		
		line.SetPosition( 0, transform.position);
		line.SetPosition( 1, new Vector3(Linked.position.x, Linked.position.y, 1f));
	}
}

public class OffsetShadow : MonoBehaviour {
	public Vector2 OffsetAmount = new Vector2(-30f,-30f);
	
	// Update is called once per frame
	void Update () {
		if(collider2D){
			Destroy( collider2D );
		}
		
		// The default offset puts the shadow 30 units left of and below the parent, while the
		// shadow keeps its own z.
		Vector3 NewPos = transform.parent.position + (Vector3.up * OffsetAmount.y) + (Vector3.right * OffsetAmount.x);
		NewPos.z = transform.position.z;
		transform.position = NewPos;
	}
}
