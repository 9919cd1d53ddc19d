/*
 * Runs a piñata game. The piñata hangs from a 2D spring joint whose length is let out by a tween,
 * and each tap knocks it away from the touch point. Its sprite cracks in stages as hits build up.
 * When hits reach health, it bursts with confetti and Reset hauls it back up for a new round.
 * Every frame, Update reads hits, health and ropeDistance to drive the joint, the sprite stage,
 * the one-time flying pieces and the drawn rope.
 */
using UnityEngine;
using DG.Tweening;

public class PinkiePie_Centerpiece_Season2 : Centerpiece 
{
    public ParticleSystem ConfettiBlast;
    public ParticleSystem Confetti;

    public GameObject PiecePrefab;

    public Camera cam;
    public tk2dUIItem PinataClick;
    public Rigidbody2D Pinata;
    public tk2dSlicedSprite PinataRope;
    public SpringJoint2D PinataJoint;

    public Transform StartAnchor;
    public Transform EndAnchor;

    /// <summary>
    /// Number of taps needed to burst the piñata; Update divides hits by this value.
    /// </summary>
    int health = 12;
    int hits = 0;

    /// <summary>
    /// Each piece flies off once per round; Reset clears these flags.
    /// </summary>
    bool launchPiece1 = false;
    bool launchPiece2 = false;

    float ropeDistance;
    Tweener ropeTween;

    protected override void Start()
    {
        HostPony = MainController.instance.CurrentPlayers[0];

        Reset(3);
        PinataClick.OnDownUIItem += HandleOnClickUIItem;
    }

    protected override void HandleOnClickUIItem(tk2dUIItem clickedItem)
    {
        SoundManager.PlaySound("sfx_centertable_s2_pinkiepie", HostPony);

        Vector2 pos = cam.ScreenToWorldPoint(clickedItem.Touch.position);

        // The vector points from the touch toward the piñata, so the impulse of 500 pushes it away
        // from where it was hit.
        Vector2 angle = (Vector2)Pinata.transform.position - pos;
        angle.Normalize();

        Confetti.Play();
        Confetti.transform.position = pos;
        // The burst follows the touch in x and y while its local depth is fixed at -10.
        Confetti.transform.localPosition = new Vector3(Confetti.transform.localPosition.x, Confetti.transform.localPosition.y, -10);

        Pinata.AddForce(angle * 500, ForceMode2D.Impulse);

        hits++;

        if (hits >= health)
        {
            ConfettiBlast.Play();
            ConfettiBlast.transform.position = pos;
            ConfettiBlast.transform.localPosition = new Vector3(ConfettiBlast.transform.localPosition.x, ConfettiBlast.transform.localPosition.y, -10);
            // Reset zeroes hits within the same tap, so Update never sees a progress of 1.
            Reset(2);
        }

        base.HandleOnClickUIItem(clickedItem);
    }

    private void Reset(float delay)
    {
        launchPiece1 = false;
        launchPiece2 = false;

        ropeDistance = 0;

        // The piñata goes up to local y 1250 with the rope at length 0. After the delay, the tween
        // lets the rope out to 1250 over two seconds, and OutBack makes it overshoot before
        // settling.
        Pinata.transform.localPosition = new Vector3(Pinata.transform.localPosition.x, 1250, Pinata.transform.localPosition.z);
        Pinata.velocity = Vector2.zero;
        Pinata.angularVelocity = 0;

        hits = 0;

        Pinata.GetComponent<tk2dSprite>().SetSprite("Centerpiece0001");

        ropeTween.Kill();
        ropeTween = DOTween.To(() => ropeDistance, x => ropeDistance = x, 1250, 2).SetEase(Ease.OutBack).SetDelay(delay);
    }

    private void LaunchPiece1()
    {
        if (launchPiece1 == true)
            return;

        launchPiece1 = true;

        GameObject piece = Instantiate(PiecePrefab) as GameObject;
        piece.name = "Piece";
        piece.transform.parent = transform;
        // The piece starts 230 units below the piñata and one unit lower in z. Over half a second
        // it drifts up to 100 units sideways and falls 200 to 400 units while fading out, then it
        // is destroyed.
        piece.transform.position = new Vector3(Pinata.transform.position.x, Pinata.transform.position.y + -230, Pinata.transform.position.z - 1);
        piece.transform.localRotation = Quaternion.Euler(0, 0, 110);

        piece.transform.DOMove(piece.transform.position + (Vector3.right * Random.Range(-100, 100)) + (Vector3.down * Random.Range(200, 400)), 0.5f).SetEase(Ease.OutCubic);
        piece.transform.DOLocalRotate(new Vector3(0, 0, piece.transform.localRotation.eulerAngles.z + Random.Range(-180, 180)), 0.5f).SetEase(Ease.OutCubic);

        tk2dSprite sprite = piece.GetComponent<tk2dSprite>();
        sprite.SetSprite("Piece1");
        DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => { KillObject(piece); });
    }

    private void LaunchPiece2()
    {
        if (launchPiece2 == true)
            return;

        launchPiece2 = true;

        GameObject piece = Instantiate(PiecePrefab) as GameObject;
        piece.name = "Piece";
        piece.transform.parent = transform;
        // Same flight as LaunchPiece1, but the piece starts 160 units left and 197 units down.
        piece.transform.position = new Vector3(Pinata.transform.position.x + -160, Pinata.transform.position.y + -197, Pinata.transform.position.z - 1);
        piece.transform.localRotation = Quaternion.Euler(0, 0, 280);

        piece.transform.DOMove(piece.transform.position + (Vector3.right * Random.Range(-100, 100)) + (Vector3.down * Random.Range(200, 400)), 0.5f).SetEase(Ease.OutCubic);
        piece.transform.DOLocalRotate(new Vector3(0, 0, piece.transform.localRotation.eulerAngles.z + Random.Range(-180, 180)), 0.5f).SetEase(Ease.OutCubic);

        tk2dSprite sprite = piece.GetComponent<tk2dSprite>();
        sprite.SetSprite("Piece2");
        DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => { KillObject(piece); });
    }

    private void KillObject(GameObject obj)
    {
        Destroy(obj);
    }

    void Update()
    {
        PinataJoint.distance = ropeDistance;
        PinataJoint.enabled = false;
        PinataJoint.enabled = true;

        tk2dSprite pinataSprite = Pinata.GetComponent<tk2dSprite>();

        // With health 12: hits 0 to 2 show sprite 1; hits 3 and 4 show sprite 2 (4/12 is 0.333);
        // hit 5 shows sprite 3 and throws the first piece; hits 6 to 8 show sprite 4 (8/12 is
        // 0.667); hit 9 shows sprite 5 and throws the second piece; hits 10 and 11 show sprite 6.
        float progress = (float)hits / (float)health;

        if (progress < 0.17f)
        {
            pinataSprite.SetSprite("Centerpiece0001");
        }
        else if (progress < 0.34f)
        {
            pinataSprite.SetSprite("Centerpiece0002");
        }
        else if (progress < 0.5f)
        {
            pinataSprite.SetSprite("Centerpiece0003");
            LaunchPiece1();
        }
        else if (progress < 0.67f)
        {
            pinataSprite.SetSprite("Centerpiece0004");
        }
        else if (progress < 0.83f)
        {
            pinataSprite.SetSprite("Centerpiece0005");
            LaunchPiece2();
        }
        else
        {
            pinataSprite.SetSprite("Centerpiece0006");
        }

        // The rope is drawn from StartAnchor along the line between the anchors. Atan2 gives that
        // line's angle, and the 90 degree offset turns the sprite's height axis onto it. The
        // height is the joint distance and the width is 8.
        Vector2 diff = (Vector2)StartAnchor.transform.position - (Vector2)EndAnchor.transform.position;
        diff.Normalize();

        float angle1 = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 90;

        PinataRope.transform.position = new Vector3(StartAnchor.position.x, StartAnchor.position.y, PinataRope.transform.position.z);
        PinataRope.transform.localRotation = Quaternion.Euler (0, 0, angle1);
        PinataRope.dimensions = new Vector2(8, PinataJoint.distance);
    }
}
