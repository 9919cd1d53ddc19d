/*
 * Moves a cloud sprite along waypoints taken from hidden marker sprites, tweening its position,
 * scale and rotation over pathTime. DOPath only tweens positions, so scale and Euler rotation are
 * tweened as the positions of two helper objects. Update copies those positions back onto the
 * cloud every frame. Awake needs a non-empty pathPoints array and a ZapparHandler in the scene,
 * and FollowPath starts the run.
 */
using UnityEngine;
using DG.Tweening;

public class CloudPath : MonoBehaviour
{

    [HideInInspector]
    GameObject rotationReference;
    public bool fadeOutAtEnd;
    public bool RotateToPath;
    GameObject scaleReference;

    public float pathTime = 3;

    public tk2dSprite cloud;
    public tk2dSprite[] pathPoints;

    Vector3[] positionPath;
    Vector3[] scalePath;
    Vector3[] rotationPath;


    void Awake()
    {

        // This helper's position holds Euler angles as a plain Vector3. It is parented under the
        // ZapparHandler object.
        rotationReference = new GameObject();
        rotationReference.name = "rotationReference";
        rotationReference.transform.parent = FindObjectOfType<ZapparHandler>().transform;

        rotationReference.transform.position = cloud.transform.rotation.eulerAngles;


        scaleReference = new GameObject();
        scaleReference.name = "scaleReference";
        scaleReference.transform.parent = FindObjectOfType<ZapparHandler>().transform;
        scaleReference.transform.position = cloud.transform.localScale;

        int count = pathPoints.Length;
        positionPath = new Vector3[count];
        scalePath = new Vector3[count];
        rotationPath = new Vector3[count];

        for (int i = 0; i < count; i++)
        {
            tk2dSprite sprite = pathPoints[i];
            positionPath[i] = sprite.transform.position;
            Vector3 euler = sprite.transform.rotation.eulerAngles;
            // Each angle is the previous one plus the shortest signed difference, so wrapping
            // stays continuous. For example, x of 350 then 10 becomes 350 then 370, a 20 degree
            // turn rather than minus 340.
            rotationPath[i] = i == 0 ? euler : rotationPath[i - 1] + new Vector3(Mathf.DeltaAngle(rotationPath[i - 1].x, euler.x), Mathf.DeltaAngle(rotationPath[i - 1].y, euler.y), Mathf.DeltaAngle(rotationPath[i - 1].z, euler.z));
            scalePath[i] = sprite.transform.localScale;
            sprite.gameObject.SetActive(false);
        }


        // Reads pathPoints[0], so an empty array throws here.
        cloud.transform.position = pathPoints[0].transform.position;
        cloud.transform.rotation = pathPoints[0].transform.rotation;
        cloud.transform.localScale = pathPoints[0].transform.localScale;
        cloud.gameObject.SetActive(false);


    }

    private void Update()
    {
        // Runs even before FollowPath, copying the helpers' values onto the cloud.
        if(RotateToPath)
            cloud.transform.rotation = Quaternion.Euler(rotationReference.transform.position);
        cloud.transform.localScale = scaleReference.transform.position;
    }

    public void FollowPath()
    {
        cloud.gameObject.SetActive(true);
        cloud.transform.DOPath(positionPath, pathTime, PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.Linear);
        scaleReference.transform.DOPath(scalePath, pathTime, PathType.Linear, PathMode.Ignore).SetEase(Ease.Linear);
        rotationReference.transform.DOPath(rotationPath, pathTime, PathType.Linear, PathMode.Ignore).SetEase(Ease.Linear);

        if (fadeOutAtEnd)
        {
            // Both tweens wait pathTime, so they start as the path ends, stretching the sprite to
            // (1,2,1) and clearing alpha over 0.25 seconds.
            DOTween.To(() => cloud.scale, x => cloud.scale = x, new Vector3(1, 2, 1), 0.25f).SetEase(Ease.Linear).SetDelay(pathTime);
            DOTween.ToAlpha(() => cloud.color, x => cloud.color = x, 0, 0.25f).SetEase(Ease.Linear).SetDelay(pathTime);
        }
          

    }

}
