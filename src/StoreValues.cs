/*
 * Holds per-pony state for a feeding slot: drag bookkeeping, Capacity, a three-entry Places array
 * of transforms placed on the pony, and a burp count of 2 to 4 picked in Awake. Update runs an
 * idle timer that prompts a voice line when the party has started and Capacity is used up.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

public class StoreValues : MonoBehaviour
{
	[HideInInspector]
	public Vector3 HomePosition;
	[HideInInspector]
	public Vector3 DragOffset;
	[HideInInspector]
	public bool isDown;
    [HideInInspector]
    public String Pony;
    [HideInInspector]
    public int Slot;
    [HideInInspector]
    public int Capacity;
    [HideInInspector]
    public int MaxCapacity = 3; //used to set the max food, can get updated outside this class
    [HideInInspector]
    public Transform[] Places = new Transform[3];
	[HideInInspector]
	public int burpAmount;

	void Awake()
	{
		burpAmount = UnityEngine.Random.Range (2, 5);
	}

    private float TutorialIdle;

	/// <summary>
	/// Clears only the first matching entry; if nothing matches, nothing changes.
	/// </summary>
	public void RemovePlace(Transform t)
	{
		for(var i=0;i<Places.Length;i++)
		{
			if (Places[i] == t)
			{
				Places[i] = null;
				break;
			}
		}
	}
	/// <summary>
	/// Stores t in the first empty entry and counts other entries already holding a transform with
	/// the same name. For example, with Places [A, null, null], adding another A stores it at index
	/// 1, finds one match and plays VO "09". When no entry is empty, t is not stored.
	/// </summary>
	public void AddPlace(Transform t)
	{
		bool isSlotSet = false;
        int sameNamePoniesInChevron = 0;
		for (var i = 0; i < Places.Length; i++)
		{
			if (Places[i] == null && !isSlotSet)
			{
				isSlotSet = true;
				Places[i] = t;
			}
			else if (Places [i] != null && Places [i].name == t.name) { //if its not null then there is already a pony there, mark it in stack
                sameNamePoniesInChevron++;
			}
		}
        if (sameNamePoniesInChevron == 1)
        {
            SpeechBubbleUIManager.instance.PlayVO(-1, "09", Slot, false);
        }
	}

	/// <summary>
	/// Returns 0 both for index 0 and when t is absent.
	/// </summary>
	public int FindPlace(Transform t)
	{
		for (var i = 0; i < Places.Length; i++)
		{
			if (Places[i] == t)
			{
				return i;
			}
		}
		return 0;
	}

    /// <summary>
    /// Once 15 seconds pass, the timer resets to a random 0 to 3, so later checks come every 12 to
    /// 15 seconds.
    /// </summary>
    void Update()
    {
        TutorialIdle += Time.deltaTime;

        if (TutorialIdle >= 15f)
        {		
            TutorialIdle = UnityEngine.Random.Range(0f,3f);

            if (TableUIManager.instance != null && TableUIManager.instance.partyStarted && Capacity <= 0)
            {
                SpeechBubbleUIManager.instance.PlayVO(Slot, "06", -1, false);
            }		
        }
    }
}
