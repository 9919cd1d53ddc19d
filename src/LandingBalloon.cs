/*
 * Hangs a string between the parent transform and the balloon's Attach child, then sets the
 * balloon swaying around the parent. Start builds the string and sizes and turns it to span the
 * gap. It then reparents so the string hangs from the parent and the balloon hangs from the
 * string. An endless yoyo rotation on the string swings the balloon. OnDrawGizmos draws the same
 * span in the editor.
 */
using UnityEngine;
using DG.Tweening;

public class LandingBalloon : MonoBehaviour
{
    public GameObject BalloonStringPrefab;
    public float moveRange = 15;
    public Color StringColor = Color.white;
    private void Start()
    {
        Transform attach = transform.parent;
        Transform target = transform.Find("Attach");

        // Without both ends there is nothing to span, so the balloon is left unchanged.
        if (target == null || attach == null)
        {
            return;
        }

        GameObject newString = Instantiate(BalloonStringPrefab) as GameObject;
        newString.name = "String";
        newString.transform.parent = transform;
        newString.transform.localPosition = new Vector3(0f, 0f, 0.1f);

        // Moves the string's top to the parent's point while keeping the z from the 0.1 local
        // offset.
        newString.transform.position = new Vector3(attach.position.x, attach.position.y, newString.transform.position.z);

        float distance = Vector2.Distance(target.position, attach.position);
        Vector2 direction = target.position - attach.position;
        direction.Normalize();

        // The top-anchored sprite hangs along local -y, so adding 90 turns it to point from the
        // parent to the balloon. A balloon straight above gives 90 + 90 = 180, which flips the
        // string to hang upward.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90f;

        newString.transform.rotation = Quaternion.Euler(0, 0, angle);

        tk2dSlicedSprite sprite = newString.GetComponent<tk2dSlicedSprite>();
        sprite.anchor = tk2dBaseSprite.Anchor.UpperCenter;
        sprite.dimensions = new Vector2(4f, distance);
        sprite.color = StringColor;

        // Reparenting the string and then the balloon makes the string the pivot, so rotating it
        // swings the balloon around the parent's point.
        newString.transform.parent = attach;
        transform.parent = newString.transform;

        // The random sign picks which side the first swing goes to. The tween adds this value to
        // the current z angle and yoyos back forever, taking 3 to 5 seconds each way.
        float rotation = moveRange;
        if (Random.value >= 0.5f)
        {
            rotation = -moveRange;
        }
        newString.transform.DOLocalRotate(new Vector3(newString.transform.localRotation.eulerAngles.x, newString.transform.localRotation.eulerAngles.y, newString.transform.localRotation.eulerAngles.z + rotation), Random.Range(3f, 5f), RotateMode.Fast).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDrawGizmos()
    {
        Transform attach = transform.parent;
        Transform target = transform.Find("Attach");

        if (target == null || attach == null)
        {
            return;
        }

        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(attach.position, Vector3.one * 10f);

        Gizmos.color = Color.black;
        Gizmos.DrawLine(target.position, attach.position);
    }
}
