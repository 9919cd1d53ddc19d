using UnityEngine;
using DG.Tweening;

/// <summary>
/// Bar for loading and pony levels: Fill is scaled along x from 0 (empty) to 1 (full), and BG,
/// the track behind it, the same way. Values outside 0..1 are clamped.
/// </summary>
public class ProgressBar : MonoBehaviour
{
	public tk2dSprite Fill;
	public tk2dSprite BG;

	public void SetBar(float value)
	{
		ScaleTo(Fill.transform, value, 0f);
	}

	public void SetBG(float value)
	{
		ScaleTo(BG.transform, value, 0f);
	}

	/// <summary>
	/// Fills from where the bar stands now. The default 0.75 seconds matches the level badge's
	/// grow-out in PulloutMenu, so a level-up bar is full as the badge peaks.
	/// </summary>
	public void FillBar(float value, float duration = 0.75f)
	{
		ScaleTo(Fill.transform, value, duration);
	}

	public void FillBG(float value, float duration)
	{
		ScaleTo(BG.transform, value, duration);
	}

	/// <summary>
	/// Tints the fill only; the track keeps its own colour.
	/// </summary>
	public void SetColor(Color color)
	{
		Fill.color = color;
	}

	/// <summary>
	/// Any fill still running is killed first, so a SetBar straight after a FillBar holds.
	/// </summary>
	void ScaleTo(Transform bar, float value, float duration)
	{
		DOTween.Kill(bar);
		value = Mathf.Clamp01(value);
		if (duration > 0f)
		{
			bar.DOScaleX(value, duration).SetEase(Ease.OutQuad).SetId(bar);
		}
		else
		{
			bar.localScale = new Vector3(value, bar.localScale.y, bar.localScale.z);
		}
	}
}
