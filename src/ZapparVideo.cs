/*
 * Runs the Zappar camera for as long as its GameObject is enabled. Enabling starts a coroutine
 * that waits for setup, checks availability, starts the camera and records the result in
 * isZapparAvailable. Disabling stops the camera, cleans up Zappar and destroys this GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zappar;

public class ZapparVideo : MonoBehaviour {
	public bool isZapparAvailable = false;
	public ZapparTexture zappar;

	bool onlyOnce = false;

	#region Init
	void OnEnable() {
		StartCoroutine("ZapparStart");
	}

	IEnumerator ZapparStart() {
		zappar.Setup();
		while(!zappar.SetupIsDone()) {
			yield return new WaitForSeconds(.1f);
		}

		if(zappar.IsZapparAvailable("You need camera and storage permissions to use this app.")) {
			isZapparAvailable = true;
			// Initialize runs at most once per component, while the camera starts on every enable.
			if(!onlyOnce) {
				zappar.Initialize();
			}
			onlyOnce = true;

			StartScanning();
		}
		else {
			isZapparAvailable = false;
		}
	}
	#endregion

	#region Cleanup
	void OnDisable() {
		Cleanup();
	}

	void StartScanning() {
		zappar.StartCamera();
	}

	private void StopScanning() {
		zappar.StopCamera();
	}

	public void Cleanup() {
		StopCoroutine("ZapparStart");

		StopScanning();

		zappar.CleanUp();
		Destroy(this.gameObject);
	}
	#endregion

	#region Application Pause
	/// <summary>
	/// Restarts the camera on resume if it was started.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if(!paused) {
			if(zappar.isStarted) {
				zappar.StartCamera();
			}
		}
	}
	#endregion
}
