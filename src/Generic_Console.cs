/*
 * Component holding one public integer Slot and no behaviour.
 */
using UnityEngine;

public class Generic_Console : MonoBehaviour {

	public int Slot;

}
