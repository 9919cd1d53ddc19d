/*
 * Moves between scenes: it cleans up loaded bundles, unloads unused assets, waits MainController's
 * garbageCollectTime, loads the next scene and destroys its own object.
 */
using UnityEngine;
using System.Collections;

public class LoadingController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		StartCoroutine(LoadNext());
	}
	
	private IEnumerator LoadNext() {
		print("Cleaning Asset Bundles...");
		AssetBundleManager.instance.CleanupLoadedBundles();

		print("Collecting Garbage Between Scenes...");		
		yield return Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(MainController.instance.garbageCollectTime);
		
		MainController.instance.LoadNextScene();
		
		Destroy(this.gameObject);
	}
}
