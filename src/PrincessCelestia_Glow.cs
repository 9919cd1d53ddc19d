/*
 * Moves a glow along a wandering path once StartPath is called. Each frame, the speed on each axis
 * eases toward a random target of about ±6 units per frame. A new target is drawn when it is
 * reached, or whenever the next step would land within 600 units of any glass or within 100 units
 * of the screen edge.
 */
using UnityEngine;

public class PrincessCelestia_Glow : MonoBehaviour {

	bool IsPathing = false;
	float CurrentMoveSpeedX = 0;
	float CurrentMoveSpeedY = 0;
	float MoveSpeedX = 0;
	float MoveSpeedY = 0;
	float MoveSpeed		   		= 2;
	float MovementDistance 		= 400;
	float BoundLimit			= 100;
	/// <summary>
	/// Targets are drawn from MaxSpeed ± Difference, 5.5 to 6.5, with a random sign.
	/// </summary>
	float MaxSpeed 		   		= 6;
	float AccelerationX		   	= 5;
	float AccelerationY			= 5;
	float Difference			= 0.5f;

	public void StartPath() {
		IsPathing = true;
		UpdateX();
		UpdateY();
	}

	public void StopPath() {
		IsPathing = false;
	}

	void Move() {
		// Check if its too close to the glass
		Vector3 nextPosition = transform.position + new Vector3(CurrentMoveSpeedX, CurrentMoveSpeedY, 0);
		for(int j = 0; j < PrincessCelestia_GameUIManager.instance.Glass.Length; j++) {
			float distance = Vector2.Distance(nextPosition, PrincessCelestia_GameUIManager.instance.Glass[j].position);
			if(distance <= 600) {
				UpdateX();
				UpdateY();
				// A blocked step leaves the glow where it is this frame; the current speed still
				// carries toward the old direction until easing turns it.
				return;
			}
		}
		// Check if its going off the edge of the screen
		Rect rect2 = PrincessCelestia_GameUIManager.instance.cam.GetComponent<tk2dCamera>().ScreenExtents;
		float w = Mathf.Abs(rect2.x);
		float h = Mathf.Abs(rect2.y);
		if(nextPosition.x < -w + BoundLimit || nextPosition.x > w - BoundLimit ||
		   nextPosition.y < -h + BoundLimit || nextPosition.y > h - BoundLimit) {
			UpdateX();
			UpdateY();
			return;
		}
		transform.position += new Vector3(CurrentMoveSpeedX, CurrentMoveSpeedY, 0);
	}

	void UpdateX() {
		AccelerationX = Random.Range(2.5f, 5f);
		MoveSpeedX = Random.value <= 0.5f ? -(Random.Range(MaxSpeed - Difference, MaxSpeed + Difference)) : Random.Range(MaxSpeed - Difference, MaxSpeed + Difference);
	}
	void UpdateY() {
		AccelerationY = Random.Range(2.5f, 5f);
		MoveSpeedY = Random.value <= 0.5f ? -(Random.Range(MaxSpeed - Difference, MaxSpeed + Difference)) : Random.Range(MaxSpeed - Difference, MaxSpeed + Difference);
	}

	void Update () {
		if(!IsPathing)
			return;

		// Lerp only approaches its target, so a match is judged after rounding to two decimals.
		if(CurrentMoveSpeedX.ToString("0.00").Equals(MoveSpeedX.ToString("0.00"))) {
			UpdateX();
		}
		if(CurrentMoveSpeedY.ToString("0.00").Equals(MoveSpeedY.ToString("0.00"))) {
			UpdateY();
		}
		// Easing rate is deltaTime × acceleration, with acceleration rolled between 2.5 and 5.
		CurrentMoveSpeedX = Mathf.Lerp(CurrentMoveSpeedX, MoveSpeedX, Time.deltaTime * AccelerationX);
		CurrentMoveSpeedY = Mathf.Lerp(CurrentMoveSpeedY, MoveSpeedY, Time.deltaTime * AccelerationY);

		Move();
	}
}
