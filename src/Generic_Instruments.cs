/*
 * Marks which player slot, 0 to 3, a panel belongs to.
 */
using UnityEngine;

public class Generic_Instruments : MonoBehaviour
{
	public int Slot = 0;
}
