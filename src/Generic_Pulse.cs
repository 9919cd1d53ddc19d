/*
 * Drives a radial pulse effect: the big notes bob endlessly, two child transforms spin every
 * frame, and tinted motes spawn at the centre on a timer, fly outward, shrink and are destroyed.
 * Burst scales the object to full size, picks a colour by name, fades every child sprite to it,
 * and fires a ring of eight notes. currentColor is shared state, so every mote and note spawned
 * after a Burst takes the new tint.
 */
using UnityEngine;
using DG.Tweening;

public class Generic_Pulse : MonoBehaviour 
{
 
    public Transform[] BigNotes;
 
    public GameObject MotePrefab;
    public GameObject NotePrefab;

    float MoteTimer;
    float MoteTime = .05f;

    Color currentColor = Color.white;
    

    void Start()
    {
      foreach (Transform b in BigNotes)
      {
        DOTween.Kill(b);
        // The move is relative and 50 units along the note's up axis, and loops -1 yoyo forever.
        // Killing first stops earlier tweens on that transform from stacking.
        b.DOLocalMove(b.transform.up * 50f, .5f).SetEase(Ease.OutCubic).SetLoops(-1,LoopType.Yoyo).SetRelative();
      }    
    }

	void Update () 
    {
      transform.Find("Rotator").Rotate(0,0,1f);
      transform.Find("Rotator/Rays").Rotate(0,0,1f);

      MoteTimer+=Time.deltaTime;
      // Resetting to zero rather than subtracting drops any overshoot, so a slow frame still
      // spawns only one mote.
      if (MoteTimer >= MoteTime)
      {
        MoteTimer = 0;
        SpawnMote();
      }
	}

    void SpawnMote()
    {
      GameObject obj = Instantiate(MotePrefab) as GameObject;
      obj.name = "Mote";
      obj.transform.SetParent(transform);
      obj.transform.localPosition = new Vector3(0,0,5);
      obj.transform.localScale = Vector3.one * Random.Range (.5f,1.5f);

      tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
      sprite.color = currentColor;

      Vector2 direction = (Quaternion.Euler(0,0,Random.Range(0,360)) * Vector2.up);
      direction.Normalize();

      float speed = Random.Range(1f,2f);
      Tweener tween = obj.transform.DOLocalMove(direction * Random.Range(300,700), speed )
        .SetEase(Ease.Linear).SetRelative().OnComplete(()=>{KillObject(obj);});
      // The delay makes the shrink finish with the move. For example, speed 1.5 starts scaling at
      // 1.25 s.
      obj.transform.DOScale(Vector3.zero,.25f).SetEase(Ease.OutCubic).SetDelay(speed-.25f);
    }

    void SpawnNotes()
    {
      int maxNotes = 8;
      for (int i=0;i<maxNotes;i++)
      {
        GameObject obj = Instantiate(NotePrefab) as GameObject;
        obj.name = "Note";
        obj.transform.SetParent(transform);
        obj.transform.localPosition = new Vector3(0,0,4);
        obj.transform.localScale = Vector3.zero;
        float noteScale = Random.Range(.35f,.55f);
        obj.transform.DOScale(Vector3.one*noteScale,.25f).SetEase(Ease.OutCubic);

        Vector2 direction = (Quaternion.Euler(0,0,360*((float)i/(float)maxNotes)) * Vector2.up);
        direction.Normalize();
        float radAngle = Mathf.Atan2 ( direction.y, direction.x);
        // Subtracting 90 aims the sprite's up axis along its flight. For i=2, the direction is
        // (-1,0), atan2 gives 180°, and the sprite angle is 90°.
        float spriteAngle = (radAngle * Mathf.Rad2Deg ) - 90;
        obj.transform.localRotation = Quaternion.Euler(0,0,spriteAngle);

        float speed = Random.Range(.5f,.75f);
        Tweener tween = obj.transform.DOLocalMove(direction * Random.Range(300,400), speed )
          .SetEase(Ease.Linear).SetRelative().OnComplete(()=>{KillObject(obj);});

        tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
        sprite.color = currentColor;
        DOTween.ToAlpha(()=>{return sprite.color;},x=>{sprite.color = x;},0,.15f).SetEase(Ease.OutCubic).SetDelay(speed-.15f);
      }
    }

    void KillObject(GameObject obj)
    {
      Destroy(obj);
    }

    public void Burst(string value)
    {
      transform.DOScale(Vector3.one,.5f).SetEase(Ease.OutCubic);

      // Unknown values keep the previous colour.
      switch(value)
      {
        case "yellow": currentColor = new Color(0.9843137f,0.8980392f,0.5647059f,1); break;
        case "pink": currentColor = new Color(1f,0.8078431f,0.945098f,1); break;
        case "blue": currentColor = new Color(0.6588235f,0.8313726f,0.9333334f,1); break;
      }

      tk2dSprite[] sprites = transform.GetComponentsInChildren<tk2dSprite>(true);
      foreach (tk2dSprite s in sprites)
      {
        // Each lambda captures its own local copy.
        tk2dSprite sprite = s;
        DOTween.To(()=>{return sprite.color;},x=>{sprite.color = x;},currentColor,.5f).SetEase(Ease.OutCubic);
      }

      SpawnNotes();

    }
}
