/*
 * Shows a slot's thread spool: SetPercent clips the Thread sprite to the remaining amount, either
 * at once or over a 0.5 s tween, and each step moves Overlay down one unit, wrapping from -287
 * back to -100.
 */
using UnityEngine;
using DG.Tweening;

public class Rarity_Spool : MonoBehaviour {

    private Transform Overlay;
    private float OverlayMin = -100f;
    private float OverlayMax = -287f;

    public Rarity_Spool()
    {

    }

    void Start () {
        Overlay = transform.Find("Overlay");
    }

    public void SetPercent(float percent, bool instant = false) {
        float Percent = percent;
        tk2dClippedSprite sprite = transform.Find("Thread").GetComponent<tk2dClippedSprite>();
        
        if(instant){
            // Example: 0.4 gives Rect(0.2, 0, 0.6, 1), and 1 leaves zero width.
            sprite.ClipRect = new Rect(Percent * .5f, 0, 1f - Percent, 1);
            MoveSpool();
        } else {
            // All spools share this tween id, so this stops any spool's running thread tween, not
            // just this one's.
            DOTween.Kill("ThreadPercent");
            DOTween.To(()=> sprite.ClipRect , x=> sprite.ClipRect = x, new Rect(Percent * .5f, 0, 1f - Percent, 1), .5f).SetEase(Ease.OutCubic).SetId("ThreadPercent").OnUpdate(MoveSpool);    
        }
    }

    private void MoveSpool() {
        Overlay.localPosition += Vector3.down;
        Vector3 position = Overlay.localPosition;
        if (position.y <= OverlayMax) {
            Overlay.localPosition = new Vector3(Overlay.localPosition.x, OverlayMin, Overlay.localPosition.z);
        }
    }
}
