/*
 * Drives one bunny that hops along Direction, swaying sideways on a sine wave. When it touches
 * thrown food it scores for that food's slot, 5 points as the angel and 1 otherwise, then carries
 * the food and runs straight on. Start picks a coat colour and may make it the single angel, which
 * is faster and sways wider. A bunny is destroyed once it has been seen and then leaves the
 * screen, freeing the angel slot. Animation events play hop sounds only once the game has started.
 */
using UnityEngine;

using System;

using DG.Tweening;

public class Fluttershy_Bunny : MonoBehaviour 
{
	[HideInInspector]
	public Vector3 Direction;

	private bool CanBeKilled = false, HasEatten = false;

	private float Craziness = UnityEngine.Random.Range(2,5);
	private float CrazinessOffset = UnityEngine.Random.Range(150,300);
	private float MoveSpeed = 500;
	private string bunnyType = "brown";

	private tk2dSpriteAnimator spriteAnim;

	void OnTriggerEnter2D(Collider2D collide)
	{
		if (collide.name != "Food") return;
		if (!collide.GetComponent<Fluttershy_Food>().Thrown) return;
		// HasEatten makes sure one bunny scores only once.
		if (HasEatten) return;
		
		HasEatten = true;
		
		var pony = MainController.instance.CurrentPlayers[0];
		SoundManager.PlaySound("sfx_games_fluttershy_03", pony, true, true, 0f, UnityEngine.Random.Range(0.9f, 1.1f), 0.5f);
		SoundManager.PlaySound("sfx_games_fluttershy_04", pony, true, true, 0f, UnityEngine.Random.Range(0.8f, 1.2f), 0.25f);
		
		var parentLocation = new Vector3(0, 180, 1);
		if (bunnyType == "angel") {
			parentLocation.y = 120;
			Fluttershy_GameUIManager.instance.GainPoint(collide.GetComponent<Fluttershy_Food>().Slot, 5);
		}else{
			Fluttershy_GameUIManager.instance.GainPoint(collide.GetComponent<Fluttershy_Food>().Slot, 1);
		}
		
		// Destroy our stuff
		Destroy(collide);
		Destroy(collide.rigidbody2D);
		
		// Parent it to us
		collide.transform.parent = this.transform;
		collide.transform.DOLocalMove(parentLocation, 0.25f).SetEase(Ease.OutCubic);
		collide.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.25f).SetEase(Ease.OutCubic);
	}

	void OnDisable()
	{
		// Pairs with the subscription in Start so the handler isn't left attached.
		spriteAnim.AnimationEventTriggered -= HandleTrigger;
	}
	
	void Start()
	{
		spriteAnim = GetComponent<tk2dSpriteAnimator>();
		spriteAnim.AnimationEventTriggered += HandleTrigger;

		string[] BunnyValues = new string[]{"brown","taupe","yellow","grey"};
		bunnyType = BunnyValues[UnityEngine.Random.Range(0,BunnyValues.Length)];
		// A 10% roll becomes the angel only while no angel is registered.
		if (UnityEngine.Random.value <= 0.1f && Fluttershy_GameUIManager.instance.Angel == null)
		{
			// There shall be at most one angel :)

			Fluttershy_GameUIManager.instance.Angel = this.gameObject;
			bunnyType = "angel";
			CrazinessOffset = UnityEngine.Random.Range(250,500);
			MoveSpeed = 750;
		}
	}

	void StartHop()
	{		
		if(!spriteAnim.IsPlaying(bunnyType + "_walk"))
		{
			spriteAnim.Play(bunnyType + "_walk");
			transform.Find("Shadow").GetComponent<tk2dSpriteAnimator>().Play(bunnyType + "_walk");
		}
	}

	void HandleTrigger(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip, int num)
	{
		if(!GameUIManager.instance.gameStarted)
		{
			return;
		}
		// Move / Hit Sound Player
		var pony = MainController.instance.CurrentPlayers[0];
		SoundManager.PlaySound("sfx_games_fluttershy_01", pony, true, true, 0f, UnityEngine.Random.Range(0.9f, 1.1f), 0.5f, false);
	}

	/// <summary>
	/// Example: -200 to 200 gives a midpoint of 0 and a half-distance of 200, so the result swings
	/// between -200 and 200 with a period of 2π/Speed; Speed 3 is about 2.1 s.
	/// </summary>
	float OscilateValue(float StartNum, float EndNum, float Speed)
	{
		float halfDistance = (EndNum - StartNum) * 0.5f;
		float middlePoint = halfDistance + StartNum;
		return middlePoint+(Mathf.Sin(Time.time * Speed) * halfDistance);
	}
	
	void Update()
	{
		// CanBeKilled only turns on after the bunny has been seen, so one spawned off-screen isn't
		// destroyed before it enters.
		if (renderer.isVisible) CanBeKilled = true;
		if (!renderer.isVisible && CanBeKilled)
		{
			if (Fluttershy_GameUIManager.instance.Angel == this.gameObject)
			{
				Fluttershy_GameUIManager.instance.Angel = null;
			}
			Destroy(this.gameObject);
		}
		
		StartHop();
		// Velocity is reset every frame before the impulse, so motion follows this frame's force
		// instead of building up.
		rigidbody2D.velocity = Vector2.zero;
		if (!HasEatten)
		{
			Vector3 Perpendicular = Vector3.zero;
			// Only the four axis directions get a sway axis; any other Direction moves straight.
			if (Direction == Vector3.left) Perpendicular = Vector3.up;
			else if (Direction == Vector3.right) Perpendicular = Vector3.up;
			else if (Direction == Vector3.up) Perpendicular = Vector3.right;
			else if (Direction == Vector3.down) Perpendicular = Vector3.right;
			
			
			Vector3 forceMe = Direction * MoveSpeed + Perpendicular * OscilateValue(-CrazinessOffset,CrazinessOffset,Craziness);
			rigidbody2D.AddForce(forceMe, ForceMode2D.Impulse);
			
			// The angle is the force's heading minus 90°, which points the sprite's local up along
			// the motion; for example, a rightward force gives 270°.
			float Angle = Mathf.Atan2(-forceMe.y, -forceMe.x) * Mathf.Rad2Deg + 90f;
			transform.rotation = Quaternion.Euler(0f, 0f, Angle);
		}

		else
		{
			// After eating, the bunny moves 30 units per frame along Direction, with no sway.
			transform.position += Direction * 30;
			float Angle = Mathf.Atan2(-Direction.y,-Direction.x) * Mathf.Rad2Deg + 90f;
			transform.rotation = Quaternion.Euler(0f,0f,Angle);
		}
	}
}
