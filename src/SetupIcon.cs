/*
 * Icon showing a character's scan image that eases back to its starting spot whenever it is
 * neither grabbed nor attached.
 */
using UnityEngine;

public class SetupIcon : MonoBehaviour
{
    public string Pony;

    private Vector3 HomePos;

    public Vector3 DragOffset;
    public bool isGrabbed = false;
    public bool isAttached = false;

    private void Start()
    {
        // The world position at Start is the spot the icon returns to.
        HomePos = transform.position;
    }

    public void GenerateIcon(string pony)
    {
        tk2dSpriteFromTexture sprite = GetComponent<tk2dSpriteFromTexture>();
        sprite.texture = Resources.Load("Images/Ponies/" + pony + "/Scan") as Texture;
        sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        sprite.spriteCollectionSize.pixelsPerMeter = 1f;
        sprite.ForceBuild();
        Pony = pony;
    }

    private void Update()
    {
        if (isGrabbed == true)
        {
            return;
        }
        if (isAttached == true)
        {
            return;
        }
        // Exponential ease: at 60 fps the factor is about 0.42 per frame. At more than 0.04 s per
        // frame the factor reaches 1 and Lerp snaps straight home.
        transform.position = Vector3.Lerp(transform.position, HomePos, Time.deltaTime * 25f);
    }
}
