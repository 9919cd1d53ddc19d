/*
 * Keeps the base table UI behaviour but sets foodSpacingX to 500, so the value is in place when
 * base.Start runs.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;

public class Fluttershy_TableUIManager_Season2  : TableUIManager
{
	protected override void Start()
	{
		foodSpacingX = 500;
		
		base.Start();
	}
}
