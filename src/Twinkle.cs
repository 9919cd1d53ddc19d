/*
 * Plays the "Twinkle" clip from a random start and applies scale to the sprite each frame.
 */
using UnityEngine;

public class Twinkle : MonoBehaviour {
	public float scale;
	public tk2dSprite sprite;
	public tk2dSpriteAnimator animator;

	void Start () {
		animator.Play(animator.GetClipByName("Twinkle"), Random.Range(0f, 1f), 24f);
	}
	
	void Update () {
		sprite.scale = Vector3.one * scale;
	}
}
