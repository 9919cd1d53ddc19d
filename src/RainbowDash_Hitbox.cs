/*
 * Handles a lightning cloud reaching a player's slot. If one of the slot's balloons is active, it
 * counts a hit, sends the cloud toward that balloon, grows a strike bolt onto it, pops it, and
 * returns the cloud to the centre. Each step starts in the completion callback of the tween before
 * it. The cloud's collider and physics stay off until the return move ends.
 */
using UnityEngine;
using DG.Tweening;

public class RainbowDash_Hitbox : MonoBehaviour 
{
	public int Slot;

	[HideInInspector]
	public int BalloonsLeft = 3;
	
	void Start()
	{
		BalloonsLeft = 3;
	}
	
	void OnTriggerEnter2D(Collider2D collide)
	{
		Transform balloonTransform = null;

		// The last active balloon found is the target; with none active, the hit is ignored.
		foreach(RainbowDash_Balloon balloon in GetComponentsInChildren<RainbowDash_Balloon>())
		{
			if (balloon.gameObject.activeSelf)
			{
				balloonTransform = balloon.transform.Find("Balloon");
			}
		}

		if (balloonTransform != null)
		{
			SpeechBubbleUIManager.instance.PlayVO(Slot, "20", -1, false);
			BalloonsLeft--;

			int stars = RainbowDash_GameUIManager.instance.CheckEnd();

			if (BalloonsLeft <= 0)
			{
				// The score is set once the third balloon is lost; for example, with CheckEnd
				// returning 1, the slot gets (3-1+1)*5 = 15.
				int newStarCount = (3-stars) + 1;
				RainbowDash_GameUIManager.instance.PlayerItems[Slot] = (newStarCount * 5);
			}
		}
		else
			return;

		string player = MainController.instance.CurrentPlayers[0];
		SoundManager.PlaySound("sfx_games_rainbowdash_01b", player, true, true, 0.25f, 0.75f, 1f, true);

		collide.enabled = false;
		collide.rigidbody2D.isKinematic = true;

		// Direction from the world origin to the balloon, used to aim the strike and to stop the
		// cloud 450 units short of the balloon on that line.
		Vector3 toTarget = (balloonTransform.position-Vector3.zero);
		toTarget.Normalize();

		// With the extra 90 degrees, the strike's local Y axis points from the balloon back toward
		// the origin, where the cloud is heading.
		float rot_z =  Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg + 90;

		// Zero Y scale hides the bolt until CloudComplete grows it.
		RainbowDash_GameUIManager.instance.Strike.localScale = new Vector3(1,0,1);
		RainbowDash_GameUIManager.instance.Strike.position = new Vector3(balloonTransform.position.x, balloonTransform.position.y, RainbowDash_GameUIManager.instance.Strike.position.z);
		RainbowDash_GameUIManager.instance.Strike.rotation = Quaternion.Euler(0f, 0f, rot_z);

		Vector3 tTarget = new Vector3(balloonTransform.position.x, balloonTransform.position.y, collide.transform.position.z) - toTarget*450;
		collide.transform.DOMove(new Vector3(tTarget.x, tTarget.y, collide.transform.position.z), 0.5f).SetEase(Ease.OutCubic).OnComplete(()=>CloudComplete(balloonTransform));
	}
	
	void CloudComplete(Transform t)
	{
		RainbowDash_GameUIManager.instance.Cloud.GetComponent<tk2dSpriteAnimator>().Play("strike");
		RainbowDash_GameUIManager.instance.Strike.DOScaleY(1, 0.25f).SetEase(Ease.OutCubic).OnComplete(()=>StrikeComplete(t));
		RainbowDash_GameUIManager.instance.Strike.gameObject.SetActive(true);
	}
	
	void StrikeComplete(Transform t)
	{
		string player = MainController.instance.CurrentPlayers[0];
		SoundManager.PlaySound("sfx_games_rainbowdash_04", player, true, true, 0f, 1f, 1f, true);

		RainbowDash_GameUIManager.instance.Cloud.GetComponent<tk2dSpriteAnimator>().Play("idle");
		RainbowDash_GameUIManager.instance.Cloud.DOMove(new Vector3(0, 0, RainbowDash_GameUIManager.instance.Cloud.position.z), 0.5f).SetEase(Ease.OutBack).OnComplete(()=>EnableCloud());
		RainbowDash_GameUIManager.instance.Strike.gameObject.SetActive(false);

		// Hides the balloon's parent object, so later hits no longer find it as active.
		t.parent.gameObject.SetActive(false);


		GameObject particle = Instantiate(RainbowDash_GameUIManager.instance.BalloonParticle) as GameObject;
		particle.name = "Pop";
		particle.transform.position = new Vector3(RainbowDash_GameUIManager.instance.Strike.position.x, 
		                                           RainbowDash_GameUIManager.instance.Strike.position.y, -6);
		particle.GetComponent<ParticleSystem>().startColor = SaveManager.CharacterBGColors[GameUIManager.instance.PonySlots[Slot]];
	}
	
	void EnableCloud()
	{
		RainbowDash_GameUIManager.instance.Cloud.collider2D.enabled = true;
		RainbowDash_GameUIManager.instance.Cloud.rigidbody2D.isKinematic = false;
	}
}
