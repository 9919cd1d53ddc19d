/*
 * Turns a row of balloons into tap targets. A tap pops one balloon and hides it, and once all of
 * them are popped they grow back one after another. Each balloon's collider doubles as its popped
 * flag, which the click handler and the animation callback share.
 */
using UnityEngine;
using DG.Tweening;

public class Generic_Centerpiece_Season2 : Centerpiece
{
    public tk2dUIItem[] Balloons;

    protected override void Start()
    {
        foreach (tk2dUIItem item in Balloons)
        {
            item.OnClickUIItem += HandleOnClickUIItem;

            FateAnimator fateAnim = item.transform.Find("Balloon").GetComponent<FateAnimator>();
            fateAnim.AnimationCompleted += AnimComplete;
        }
    }

    protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
    {
        SoundManager.PlaySound("sfx_centertable_s2_generic", "Common");

        // Disabling the collider stops repeat taps on a balloon that is already popping, and it
        // marks that balloon as popped for the check in AnimComplete.
        clickedItem.collider.enabled = false;
        FateAnimator fateAnim = clickedItem.transform.Find("Balloon").GetComponent<FateAnimator>();
        fateAnim.Play("Pop");

        base.HandleOnClickUIItem(clickedItem);
    }

    private void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
    {
        switch (fateData.name)
        {
            case "Pop":
                fateAnim.SetSequence("Still");
                // The animator sits on the Balloon child, so its parent is the tappable item.
                // Scaling the item to zero hides it until the regrow tween.
                fateAnim.transform.parent.localScale = Vector3.zero;
                break;
        }

        bool all = true;

        foreach (tk2dUIItem item in Balloons)
        {
            if (item.collider.enabled == true)
            {
                all = false;
                break;
            }
        }

        if (all)
        {
            int i = 0;
            foreach (tk2dUIItem item in Balloons)
            {
                item.collider.enabled = true;
                DG.Tweening.DOTween.Kill(item.transform);
                // Delays are staggered by index: four balloons start at 0, 0.1, 0.2 and 0.3
                // seconds. The Kill above drops any tween still running on that transform.
                item.transform.DOScale(Vector3.one, 0.5f).SetEase(DG.Tweening.Ease.OutBack).SetDelay(i * 0.1f);
                i++;
            }
        }
    }
}
