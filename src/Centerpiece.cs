/*
 * Counts centerpiece clicks: each click, when a main controller exists and the loaded scene name
 * contains "-Table", increments the "Centerpiece Taps" tally.
 */
using UnityEngine;



public class Centerpiece : MonoBehaviour
{

	protected string HostPony;


	protected virtual void Start()
	{
		GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickUIItem;
	}

	protected virtual void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		if (MainController.instance != null && MainController.instance.loadedScene.IndexOf ("-Table") != -1)
		{
			MainController.instance.TableTrackingData ["Centerpiece Taps"]++;
		}
	}
}
