/*
 * Maps the Bar child's local Y, from -265 to 325, onto 0 to 1 (y 30 gives 0.5) and passes it to
 * the spool.
 */
using UnityEngine;

public class Rarity_EndSpool : MonoBehaviour {

	public void UpdatePercent()
	{
		Transform bar = transform.Find("Bar");
		float minY = -265;
		float maxY = 325;
		
		float barY = bar.localPosition.y;
		
		float dif = (barY-minY)/(maxY-minY);
		
		Rarity_Spool spool = GetComponent<Rarity_Spool>();
		spool.SetPercent(dif, true);
	}
}
