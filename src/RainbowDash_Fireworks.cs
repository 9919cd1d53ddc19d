/*
 * Fills the sky with fireworks. Update launches one from a random spawn point after a random idle
 * gap, and a tap launches one at the touch point. Each firework is a prefab copy with a random
 * scale and tint. It plays Launch, then Splode, and is destroyed when Splode finishes, with
 * AnimComplete driving each step.
 */
using UnityEngine;

public class RainbowDash_Fireworks : MonoBehaviour
{
    public Transform[] Spawns;
    public GameObject FireworkPrefab;

    /// <summary>
    /// Five tints, one picked at random for each firework.
    /// </summary>
    Color[] FireworkColors;

    float idleTimeMin = 0.25f;
    float idleTimeMax = 2f;
    /// <summary>
    /// idleTime starts at 0, so the first firework goes off on the first frame. Later gaps last
    /// 0.25 to 2 seconds.
    /// </summary>
    float idleTimer = 0;
    float idleTime = 0;

    void Start()
    {
        GetComponent<tk2dUIItem>().OnDownUIItem += HandleOnDownUIItem;

        FireworkColors = new Color[]
        {
            GetColor(142, 234, 86),
            GetColor(252, 145, 76),
            GetColor(255, 242, 74),
            GetColor(126, 201, 255),
            GetColor(255, 92, 79),
        };
    }

    void HandleOnDownUIItem(tk2dUIItem obj)
    {
        // Uses the landing manager's static instance, set in its Awake, to reach the camera.
        Vector3 pos = RainbowDash_LandingUIManager_Season2.instance.mainCam.ScreenToWorldPoint(Input.mousePosition);
        ClickFirework(pos);
    }

    void Update()
    {
        idleTimer += Time.deltaTime;

        if (idleTimer >= idleTime)
        {
            idleTimer = 0;
            idleTime = Random.Range(idleTimeMin, idleTimeMax);

            SpawnFirework();
        }
    }

    void ClickFirework(Vector3 pos)
    {
        GameObject spawn = Instantiate(FireworkPrefab) as GameObject;
        spawn.name = "Firework";
        spawn.transform.parent = transform;
        // Zeroing localPosition first puts the world z at the parent's z before x and y move to
        // the touch point.
        spawn.transform.localPosition = Vector3.zero;
        spawn.transform.position = new Vector3(pos.x, pos.y, spawn.transform.position.z);
        spawn.transform.localScale = Vector3.one * Random.Range(0.75f, 1.25f);

        FateAnimator fateAnim = spawn.GetComponent<FateAnimator>();
        fateAnim.Play("Launch");
        fateAnim.AnimationCompleted += AnimComplete;

        fateAnim.tint = true;
        fateAnim.tintColor = FireworkColors[Random.Range(0, FireworkColors.Length)];
        fateAnim.tintPercent = 1f;
    }

    void SpawnFirework()
    {
        GameObject spawn = Instantiate(FireworkPrefab) as GameObject;
        spawn.name = "Firework";
        spawn.transform.parent = transform;
        // The int overload of Random.Range excludes its maximum, so the index stays inside Spawns.
        spawn.transform.position = Spawns[(int)Random.Range(0, Spawns.Length)].position;
        spawn.transform.localScale = Vector3.one * Random.Range(0.75f, 1.25f);

        FateAnimator fateAnim = spawn.GetComponent<FateAnimator>();
        fateAnim.Play("Launch");
        fateAnim.AnimationCompleted += AnimComplete;

        fateAnim.tint = true;
        fateAnim.tintColor = FireworkColors[Random.Range(0, FireworkColors.Length)];
        fateAnim.tintPercent = 1f;
    }

    void AnimComplete(FateAnimator fateAnim, FateSequenceData fateData)
    {
        switch (fateData.name)
        {
            case "Launch":
                fateAnim.Play("Splode");
                break;

            case "Splode":
                GameObject.Destroy(fateAnim.gameObject);
                break;
        }
    }

    Color GetColor(float r, float g, float b, float a = 1f)
    {
        // Converts 0 to 255 channels to the 0 to 1 range, so 255 becomes 1 and 51 becomes 0.2.
        return new Color(r / 255f, g / 255f, b / 255f, a);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;

        for(int i = 0; i < Spawns.Length; i++)
        {
            Gizmos.DrawWireCube(Spawns[i].position, Vector3.one * 25);
        }
    }
}
