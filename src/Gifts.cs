/*
 * A gift wobbles from Start. After StartTimedOpen's countdown runs out in Update, it enables its
 * collider, scales up to full size, and plays its child particle effect and a shake sound.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class Gifts:MonoBehaviour
{
    public int Slot;

    private float Timer;
    private bool TimerStarted = false;
	void Start(){
		DrawAttention ();
	}
	void DrawAttention(){
		Sequence seq = DOTween.Sequence();
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, 5f), .1f));
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, -5f), .1f).SetLoops(2,LoopType.Yoyo));
		seq.Append(transform.DOLocalRotate(new Vector3 (0f, 0f, 0f), .1f)); //make sure they go back
		seq.AppendInterval (UnityEngine.Random.Range(4f,8f));
		seq.SetLoops (-1);
		seq.Play();
	}
    /// <summary>
    /// Calling again restarts the countdown with the new time.
    /// </summary>
    public void StartTimedOpen(float t)
    {
        Timer = t;
        TimerStarted = true;
    }

    void Update()
    {
        if(TimerStarted==false)
            return;
        Timer -= Time.deltaTime;
        if (Timer <= 0)
        {
            // Cleared first so the reveal runs only once per StartTimedOpen.
            TimerStarted = false;
           collider.enabled=true;
            transform.DOScale(Vector3.one, .5f).SetEase(Ease.OutQuad);
            transform.Find("Particle").GetComponent<ParticleSystem>().Play();
			SoundManager.PlaySound("sfx47_box_shake", true, true);
        }
    }
}
