/*
 * Exposes this PonyFateManager subclass through a static instance property, assigned in its Awake
 * override.
 */
using UnityEngine;
using DG.Tweening;

public class SpikeFateManager : PonyFateManager {

	private static SpikeFateManager _instance;

	public static SpikeFateManager instance
	{
		get
		{
			return _instance;
		}
	}

	protected override void Awake () 
	{
		_instance = this;
	}
}
