/*
 * Takes all behaviour from PhotoUIManager without changing any of it.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml.Schema;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
using DG.Tweening;

public class Fluttershy_PhotoUIManager_Season2 : PhotoUIManager
{
	//Override nothing
}
