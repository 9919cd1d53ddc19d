/*
 * Spawns a balloon prefab under this object at random intervals, scattering each one horizontally
 * around BalloonSpawn with a random spin and a tint from a fixed six-colour palette.
 */
using UnityEngine;

public class Generic_Balloons : MonoBehaviour
{

	public GameObject BalloonPrefab;
	public Transform BalloonSpawn;

	/// <summary>
	/// Half-width of the spawn strip: balloons appear up to 500 units either side of BalloonSpawn,
	/// matching the 1000-unit-wide gizmo box.
	/// </summary>
	private float spawnRange = 500;
	private float spawnTimer = 0;
	/// <summary>
	/// The first balloon comes after 2 seconds; each later gap is a new float between 2 and 5
	/// seconds.
	/// </summary>
	private float spawnTime = 2;

	private void Update()
	{
		spawnTimer += Time.deltaTime;
		if(spawnTimer >= spawnTime)
		{
			spawnTimer = 0;
			spawnTime = Random.Range(2f,5f);
			SpawnBalloon();
		}
	}

	private void SpawnBalloon()
	{
		Color[] BalloonColors = new Color[]{GetColor(255,133,226), GetColor(255,86,122), GetColor(147,255,91), GetColor(96,170,255), GetColor(255,229,84), GetColor(255,156,79)};

		GameObject Balloon = Instantiate(BalloonPrefab) as GameObject;
		Balloon.name = "Balloon";
		Balloon.transform.parent = transform;
		Balloon.transform.position = BalloonSpawn.position + Vector3.right*Random.Range(-spawnRange,spawnRange);
		// The int overload gives a start angle of 0 to 359 degrees; the spin is then -90 to 90
		// degrees per second.
		Balloon.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0,360));
		Rigidbody2D RGDBody = Balloon.GetComponent<Rigidbody2D>();
		RGDBody.angularVelocity = Random.Range(-90f, 90f);

		// The tint goes on the child named "Balloon", not the spawned root.
		FateAnimator Fate = Balloon.transform.Find("Balloon").GetComponent<FateAnimator>();
		Fate.tint = true;
		Fate.tintColor = BalloonColors[Random.Range(0, BalloonColors.Length)];
	}

	private Color GetColor(float r, float g, float b)
	{
		// Maps 0–255 channel values to Unity's 0–1 range with full alpha, e.g. 255 becomes 1 and
		// 51 becomes 0.2.
		return new Color(r/255, g/255, b/255, 1);
	}

	// Debug
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(BalloonSpawn.position, new Vector3(spawnRange*2, 25, 0));
	}
}
