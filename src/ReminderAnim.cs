/*
 * Runs two endless looping DOTween sequences: one on Pony and one on Guide. Each makes three
 * relative wandering moves, then moves to a fixed pose, holds, and returns to its start. The steps
 * have matching durations, so both loops last 9.5 s, or 12 s in the desktop layout, and stay in
 * step. Whether scanCamera is 0 selects the desktop layout, which shows the "Cutie" child, uses a
 * different guide start, and adds a 50-unit sideways step with a 1 s hold. HeartWhite and
 * HeartBlack swap the Heart and Check sprites at set points in the pony loop.
 */
using UnityEngine;
using DG.Tweening;

public class ReminderAnim : MonoBehaviour {
	public Transform Pony;
	public Transform Guide;
	public tk2dSprite Heart;
	public tk2dSprite Check;

	void Start () {
		bool isDesktop = (MainController.instance.scanCamera == 0);
		if (isDesktop) {
			Guide.Find("Cutie").gameObject.SetActive(true);
		} else {
			Guide.Find("Cutie").gameObject.SetActive(false);
		}

		Vector3 guideStart = Vector3.zero;
		if (isDesktop) {
			guideStart = new Vector3(750, 25, 2);
		} else {
			guideStart = new Vector3(775, 25, -2);
		}
		Guide.localPosition = guideStart;

		// guideEnd keeps the z chosen above (2 or -2), so only x and y change at the meeting pose.
		Vector3 guideEnd = new Vector3(780, 100, Guide.localPosition.z);
		Vector3 ponyStart = new Vector3(400, 200, -1);
		Vector3 ponyEnd = new Vector3(352, 289, -1);

		float camMove = 10;
		float ponyMove = 25;
		float hintRot = 2;
		float ponyRot = 5;
		// Every move lasts speed seconds. ponyMove and camMove scale the relative offsets, and
		// ponyRot and hintRot scale the rotations.
		float speed = 1.5f;

		Sequence seq = DOTween.Sequence();
		// -1 loops forever; Restart jumps back to the start values on each loop.
		seq.SetLoops(-1, LoopType.Restart);
		// The three relative moves net to (-25, 25) for the pony, from (50,100) + (-100,25) +
		// (25,-100). The rotations net to 15 - 25 + 10 = 0. The absolute move that follows removes
		// any drift.
		seq.Append(Pony.DOLocalMove(new Vector3(ponyMove * 2, ponyMove * 4, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Pony.DOLocalRotate(new Vector3(0, 0, ponyRot * 3), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Append(Pony.DOLocalMove(new Vector3(-ponyMove * 4, ponyMove, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Pony.DOLocalRotate(new Vector3(0, 0, -ponyRot * 5), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Append(Pony.DOLocalMove(new Vector3(ponyMove, -ponyMove * 4, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Pony.DOLocalRotate(new Vector3(0, 0, ponyRot * 2), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		// The absolute target and the 30-degree rotation give the same end pose on every loop,
		// wherever the wander ended.
		seq.Append(Pony.DOLocalMove(ponyEnd, speed, false).SetEase(Ease.InOutCubic));
		seq.Join(Pony.DOLocalRotate(new Vector3(0, 0, 30), speed, RotateMode.Fast).SetEase(Ease.InOutCubic));
		// The heart and check show their positive sprites for 2 s, then switch back to the black
		// and no sprites.
		seq.AppendCallback(HeartWhite);
		seq.AppendInterval(2f);
		seq.AppendCallback(HeartBlack);
		// In the desktop layout only, the pony slides 50 units right and holds for 1 s, matching
		// the guide's extra step.
		if (isDesktop) {
			seq.Append(Pony.DOLocalMove(ponyEnd + new Vector3(50, 0, 0), speed, false).SetEase(Ease.InOutCubic));
			seq.AppendInterval(1f);
			seq.AppendCallback(HeartBlack);
		}
		seq.Append(Pony.DOLocalMove(ponyStart, speed, false).SetEase(Ease.InOutCubic));
		seq.Join(Pony.DOLocalRotate(new Vector3(0, 0, 0), speed, RotateMode.Fast).SetEase(Ease.InOutCubic));

		seq.Play();

		// The guide sequence reuses the variable and mirrors the pony loop step for step, with
		// camMove 10 and smaller rotations.
		seq = DOTween.Sequence();
		seq.SetLoops(-1, LoopType.Restart);
		seq.Append(Guide.DOLocalMove(new Vector3(camMove * 2, camMove * 4, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Guide.DOLocalRotate(new Vector3(0, 0, hintRot * 3), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Append(Guide.DOLocalMove(new Vector3(-camMove * 4, camMove, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Guide.DOLocalRotate(new Vector3(0, 0, -hintRot * 5), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Append(Guide.DOLocalMove(new Vector3(camMove, -camMove * 4, 0), speed, false)
		           .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Join(Guide.DOLocalRotate(new Vector3(0, 0, hintRot * 2), speed, RotateMode.Fast)
		         .SetRelative(true).SetEase(Ease.InOutCubic));
		seq.Append(Guide.DOLocalMove(guideEnd, speed, false).SetEase(Ease.InOutCubic));
		seq.Join(Guide.DOLocalRotate(new Vector3(0, 0, 10), speed, RotateMode.Fast).SetEase(Ease.InOutCubic));
		// The guide holds during the pony's 2 s heart window; it has no callbacks of its own.
		seq.AppendInterval(2f);
		if (isDesktop) {
			seq.Append(Guide.DOLocalMove(guideEnd + new Vector3(50, 0, 0), speed, false).SetEase(Ease.InOutCubic));
			seq.AppendInterval(1f);
		}
		seq.Append(Guide.DOLocalMove(guideStart, speed, false).SetEase(Ease.InOutCubic));
		seq.Join(Guide.DOLocalRotate(new Vector3(0, 0, 0), speed, RotateMode.Fast).SetEase(Ease.InOutCubic));
		
		seq.Play();
	}

	void HeartWhite() {
		Heart.SetSprite("HeartWhiteGlow");
		Check.SetSprite("YesMark");
	}

	void HeartBlack() {
		Heart.SetSprite("HeartBlack");
		Check.SetSprite("NoMark");
	}
}
