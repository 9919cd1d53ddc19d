/*
 * Shows the averaged frame rate and the quality level on this object's tk2dTextMesh every
 * updateInterval seconds, coloured red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	private float accum;

	private int frames;

	private float timeleft;
    private void Start()
	{
		timeleft = updateInterval;
	}

	private void Update()
	{
		timeleft -= Time.deltaTime;
		// Per-frame rates scaled by timeScale are summed, then divided by the frame count. For
		// example, three frames of 0.02 s at timeScale 1 average 50.
		accum += Time.timeScale / Time.deltaTime;
		frames++;
		if (timeleft <= 0f)
		{
			float fps = accum / frames;
			gameObject.GetComponent<tk2dTextMesh>().text = string.Format("{0:F2} FPS", fps) + " [" + QualitySettings.GetQualityLevel() + "]";
			if (fps < 10f)
			{
				gameObject.GetComponent<tk2dTextMesh>().color = Color.red;
			}
			else if (fps < 30f)
			{
				gameObject.GetComponent<tk2dTextMesh>().color = Color.yellow;
			}
			else
			{
				gameObject.GetComponent<tk2dTextMesh>().color = Color.green;
			}
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
			gameObject.GetComponent<tk2dTextMesh>().Commit();
		}
	}
}
