/*
 * Each interaction spawns a pigeon that flies from the Spawn height to the Goal height over 3–5 s
 * and is then destroyed. A press starts it under the pointer's x. Without a press it starts within
 * 1000 units either side of Spawn.
 */
using UnityEngine;
using DG.Tweening;

public class Rarity_Pigeons : LandingInteraction
{
	public Camera cam;

	public GameObject PigeonPrefab;
	public Transform Spawn;
	public Transform Goal;

	private bool usedMouse;

	protected override void Animate()
	{
		// Completes before spawning, so nothing waits on the flight.
		AnimateComplete();
		SpawnPigeon();
	}

	protected override void HandleOnDownUIItem (tk2dUIItem obj)
	{
		// Marks the next spawn as placed at the pointer; SpawnPigeon clears the flag.
		usedMouse = true;
		base.HandleOnDownUIItem (obj);
	}

	private void SpawnPigeon()
	{
		SoundManager.PlaySound("sfx_landing_s2_rarity_05", HostPony);
		Vector2 mouse = cam.ScreenToWorldPoint(Input.mousePosition);
		if (!usedMouse)
		{
			mouse = new Vector2(Spawn.position.x + Random.Range(-1000, 1000), Spawn.position.y);
		}
		usedMouse = false;

		GameObject prefab = (GameObject)Instantiate(PigeonPrefab);
		prefab.name = "Pigeon";
		prefab.transform.parent = transform;
		prefab.transform.localPosition = Vector3.zero;

		prefab.transform.position = new Vector3(mouse.x, Spawn.position.y, prefab.transform.position.z);
		float horiDist = Random.Range(-800, 800);
		// The sign of the sideways drift flips the sprite to face its flight, and 0 counts as
		// left.
		if (horiDist > 0)
			prefab.transform.localScale = new Vector3(1f, 1f, 1f);
		else
			prefab.transform.localScale = new Vector3(-1f, 1f, 1f);
		prefab.transform.DOMove(new Vector3(mouse.x + horiDist, Goal.position.y, prefab.transform.position.z), Random.Range(3f, 5f)).SetEase(Ease.InOutSine).OnComplete(()=>{ KillObject(prefab); });
	}

	void KillObject(GameObject obj)
	{
		Destroy(obj);
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawCube(Spawn.position, Vector3.one * 25);
		Gizmos.DrawCube(Goal.position, Vector3.one * 25);
	}
}
