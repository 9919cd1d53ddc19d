/*
 * Cycles the statue through five states on each interaction: state 0 hides it, states 1 to 4 show
 * sprites Statue1 to Statue4, and the animation reports completion at once.
 */
using UnityEngine;

public class Generic_Statue : LandingInteraction {
	int index = 0;
	tk2dSprite sprite;
	
	protected override void Setup(){
		base.Setup();
		
		sprite = GetComponent<tk2dSprite>();
		UpdateAppearance();
	}
	
	protected override void Animate(){
		index++;
		if(index >= 5){
			index = 0;
		}
		
		UpdateAppearance();
		
		AnimateComplete();
	}
	
	void UpdateAppearance(){
		renderer.enabled = index > 0;
		
		if(renderer.enabled){
			sprite.SetSprite("Statue" + index);
		}
	}
}
