/*
 * Drives one clickable sprite that fades in over two seconds and then drifts sideways away from
 * its parent's horizontal centre, picking new speeds every few seconds. Clicking it stops
 * movement, hides it and turns on its "Particle" child. While it has not been clicked, it destroys
 * itself once its renderer stops being visible.
 */
using UnityEngine;
using DG.Tweening;

public class Fluttershy_Butterfly : MonoBehaviour
{
	private Vector3 HorDirection = Vector3.zero;
	private Vector3 VerDirection = Vector3.zero;

	private float HorMin = .5f;
	private float HorMax = 2;
	private float VerMin = -2;
	private float VerMax = 2;

	/// <summary>
	/// Starts at zero, so the first Update picks speeds at once; until then both speeds are zero
	/// and nothing moves.
	/// </summary>
	private float DirectionTimer = 0;
	private float HorSpeed = 0;
	private float VerSpeed = 0;

	private bool IsDying = false;

	private void Start ()
	{
		// The collider stays off until the fade-in's OnComplete calls EnableCollide.
		collider.enabled = false;
		tk2dSprite tk2d = (tk2dSprite)GetComponent<tk2dSprite>();
		tk2d.color = new Color (1f, 1f, 1f, 0f);
		DOTween.ToAlpha (() => tk2d.color, set => tk2d.color = set, 1, 2f).SetEase(Ease.OutCubic).OnComplete(EnableCollide);

		float random = UnityEngine.Random.value;
		if (random > .75f)
		{
			VerDirection = Vector3.up;
		}
		else if (random > .5f)
		{
			VerDirection = Vector3.up;
		}
		else if (random > .25f)
		{
			VerDirection = Vector3.up;
		}
		else
		{
			VerDirection = Vector3.up;
		}

		// Sprites right of centre fly right and are mirrored on x so they face that way.
		if (transform.localPosition.x >= 0)
		{
			HorDirection = Vector3.right;
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			HorDirection = Vector3.left;
		}

		GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickUIItem;
	}

	private void EnableCollide()
	{
		collider.enabled = true;
	}

	private void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		IsDying = true;
		renderer.enabled = false;
		collider.enabled = false;
		transform.Find("Particle").gameObject.SetActive(true);
	}

	private void Update ()
	{
		if (IsDying) return;
		if (!renderer.isVisible)
		{
			Destroy(gameObject);
		}
		transform.position += HorDirection * HorSpeed + VerDirection * VerSpeed;
		DirectionTimer -= Time.deltaTime;
		if (DirectionTimer <= 0)
		{
			// The integer overload of Range gives whole seconds from 2 to 5. VerSpeed can be
			// negative, which turns the upward direction downward.
			DirectionTimer = UnityEngine.Random.Range(2, 6);
			HorSpeed = UnityEngine.Random.Range(HorMin, HorMax) ;
			VerSpeed = UnityEngine.Random.Range(VerMin, VerMax) ;
		}
	}
}
