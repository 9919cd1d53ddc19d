/*
 * A separate component type that takes every behaviour from LandingUIManager unchanged.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;

public class Fluttershy_LandingUIManager_Season2 : LandingUIManager
{
	//Override nothing
}
