/*
 * Stretches this object's tk2dSprite so its bounds match a given width and height, either at Start
 * or when called, and can restore unit scale.
 */
using UnityEngine;

public class AutoScaleTexture : MonoBehaviour
{
    public float originalWidth;
    public float originalHeight;
    public bool ScaleOnStart = true;

    private void Start()
    {
        if (ScaleOnStart) ScaleTexture(originalWidth, originalHeight);
    }

    public void ScaleTexture(float oW, float oH)
    {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
        // Resetting to unit scale first makes GetBounds return the natural size. For example, a
        // target width of 200 over a natural width of 100 gives an x scale of 2.
        sprite.scale = new Vector3(1f, 1f, 1f);
        float x = oW / sprite.GetBounds().size.x;
        float y = oH / sprite.GetBounds().size.y;
        sprite.scale = new Vector3(x, y, 1f);
    }

    public void RevertTexture()
    {
        tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
        sprite.scale = new Vector3(1f, 1f, 1f);
    }
}
