/*
 * Lights gems while a touch rests on them. Each frame, Update raycasts every touch, then treats
 * each gem under a touch as pressed and every other gem as released. Pressing shows the gem's
 * renderers and plays its sound once per press, counting a tap in table scenes; releasing hides
 * the renderers again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Generic_Centerpiece : Centerpiece {
	public Transform Gems;
	
	List<tk2dUIItem> EnabledItems = new List<tk2dUIItem>();
	List<tk2dUIItem> PressedItems = new List<tk2dUIItem>();
	
	string[] SFXName = new string[8] {
		"sfx_centertable_generic_08",
		"sfx_centertable_generic_08a",
		"sfx_centertable_generic_08b",
		"sfx_centertable_generic_08c",
		"sfx_centertable_generic_08d",
		"sfx_centertable_generic_08e",
		"sfx_centertable_generic_08f",
		"sfx_centertable_generic_08g"
	};
	
	protected override void Start(){
		// All gem renderers start hidden, including those on inactive children, until a touch
		// reveals them.
		foreach(Transform child in Gems){
			foreach(Renderer r in child.GetComponentsInChildren<Renderer>(true)){
				r.enabled = false;
			}
		}
	}
	
	void HandleOnDownUIItem(tk2dUIItem clickedItem){
		// Update calls this every frame while a touch stays on the gem, so this check keeps the
		// sound and tap count to one per press.
		if(PressedItems.Contains( clickedItem )){
			return;
		}
		
		PressedItems.Add(clickedItem );
		if(MainController.instance.loadedScene.IndexOf("-Table") != -1){
			MainController.instance.TableTrackingData["Centerpiece Taps"]++;
		}
		
		// The number after the name's 'm' picks the sound: a name such as "Gem3" gives 3, so
		// SFXName[2] plays.
		int gemNum = int.Parse(clickedItem.name.Split('m')[1]);
		SoundManager.PlaySound(SFXName[gemNum - 1], "Common");
		
		foreach(Renderer r in clickedItem.GetComponentsInChildren<Renderer>(true)){
			r.enabled = true;
		}
	}
	
	void HandleOnUpUIItem(tk2dUIItem clickedItem){
		if(PressedItems.Contains( clickedItem )){
			PressedItems.Remove(clickedItem );
		}
		
		foreach(Renderer r in clickedItem.GetComponentsInChildren<Renderer>(true)){
			r.enabled = false;
		}
	}
	
	void Update () {
		EnabledItems.Clear();
		foreach(Touch t in Input.touches){
			tk2dUIItem t2 = CheckRaycast(t.position);
			if(t2 != null){
				EnabledItems.Add(t2);
			}
		}
		
		// Handle Down
		foreach(tk2dUIItem item in Gems.GetComponentsInChildren<tk2dUIItem>()){
			if(EnabledItems.Contains(item)){
				HandleOnDownUIItem(item);
			}else{
				HandleOnUpUIItem(item);
			}
		}
	}
	
	tk2dUIItem CheckRaycast(Vector3 pos){
		RaycastHit hit;
		if(Physics.Raycast(Camera.main.ScreenPointToRay(pos), out hit)){
			foreach(Transform child in Gems){
				if(hit.collider.transform == child){
					return hit.collider.GetComponent<tk2dUIItem>();
				}
			}
		}
		
		return null;
	}
}
