/*
 * Copies Match's text into this object's tk2dTextMesh every frame.
 */
using UnityEngine;

public class MatchText : MonoBehaviour
{
	public tk2dTextMesh Match;
	private tk2dTextMesh Txt;

	private void Start()
	{
		Txt = GetComponent<tk2dTextMesh>();
	}

	private void Update()
	{
		Txt.text = Match.text;
	}
}
