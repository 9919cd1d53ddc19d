/*
 * Starts scanning before the base UI initialisation runs.
 */
using UnityEngine;

public class ZapparUIManager : UIManager {
	#region Init
	override protected void Init() {
		StartScanning();
		base.Init();
	}
	#endregion
}
