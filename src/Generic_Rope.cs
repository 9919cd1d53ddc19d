/*
 * Draws a tiled-sprite line pinned to Home that stretches to Linked and turns toward it,
 * collapsing to zero length once the game is over.
 */
using UnityEngine;

public class Generic_Rope : MonoBehaviour {
	
	public Transform Linked;
	public Transform Home;
	private tk2dTiledSprite line;
	
	// Use this for initialization
	void Start () {
		line = GetComponent<tk2dTiledSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		if(Home!=null){
			transform.position = new Vector3(Home.position.x, Home.position.y, transform.position.z);
		}
		if(Generic_GameUIManager.instance.GameOver){
			line.dimensions = new Vector2(line.dimensions.x, 0);
		}else{
			Vector3 difference = transform.position - Linked.position;
	        difference.Normalize();
			
	        // Length is measured in 2D, ignoring z; the +90 turns the sprite's local +y axis
	        // toward Linked.
	        float distance = Vector2.Distance(transform.position, Linked.position);
	        line.dimensions = new Vector2(line.dimensions.x, distance);
			
	        float rotationZ = Mathf.Atan2 (difference.y, difference.x) * Mathf.Rad2Deg + 90;
	        transform.rotation = Quaternion.Euler (0, 0, rotationZ);
		}
	}
}
