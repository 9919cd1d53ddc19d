/*
 * Holds the name fragment appended to the tap sound-effect name.
 */
using UnityEngine;

public class Generic_Instrument : MonoBehaviour
{
	public string type;
}
