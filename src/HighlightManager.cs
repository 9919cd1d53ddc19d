/*
 * Draws pulsing two-ring highlights over game objects and keeps each highlight over its target. A
 * single instance registers itself in Awake. AddHighlight builds one container per target and
 * stores it in a dictionary keyed by that target. Update moves each stored container to its target
 * every frame, and RemoveHighlight or CleanAllHighlights destroys the containers.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HighlightManager : MonoBehaviour 
{
	public GameObject Highlight;
	float originalSize = 250;
	/// <summary>
	/// Maps each highlighted object to its container, so there is at most one highlight per object.
	/// </summary>
	Dictionary<GameObject, GameObject> Highlights = new Dictionary<GameObject, GameObject>();
	
	static HighlightManager _instance;
	public static HighlightManager instance { get { return _instance; } }
	
	void Awake()
	{
		_instance = this;
	}

	void Update () 
	{
		if (Highlights.Count > 0)
		{
			foreach (KeyValuePair<GameObject, GameObject> pair in Highlights)
			{
				// Skips pairs whose target or container has been destroyed. Only position follows
				// the target; rotation is set once when the highlight is made.
				if(pair.Key != null && pair.Value != null)
					pair.Value.transform.position = pair.Key.transform.position + new Vector3(0, 0, -5); 
			}
		}
	}
	public void AddHighlight(GameObject obj, float size = 1, Vector2 offset = new Vector2(), int highlightLayer = 0)
	{
		// A second call for the same object does nothing, even with a different size or offset.
		if (Highlights.ContainsKey(obj))
		{
			return;
		}
		GameObject mainContainer = new GameObject("Highlight");
		mainContainer.transform.parent = transform;
		mainContainer.transform.position = obj.transform.position + new Vector3(0, 0, -5);
		mainContainer.transform.rotation = obj.transform.rotation;
		mainContainer.layer = highlightLayer;
		GameObject outer = Instantiate(Highlight) as GameObject;
		outer.name = "HighlightOuter";
		outer.transform.parent = mainContainer.transform;
		outer.transform.localPosition = Vector3.zero;
		outer.layer = highlightLayer;
		GameObject inner = Instantiate(Highlight) as GameObject;
		inner.name = "HighlightInner";
		inner.transform.parent = mainContainer.transform;
		inner.transform.localPosition = Vector3.zero;
		inner.layer = highlightLayer;
		Highlights.Add(obj, mainContainer);
		
		outer.transform.localPosition += (Vector3)offset;
		inner.transform.localPosition += (Vector3)offset;
		// size goes on the sprite's own scale, which is separate from the transform scale that the
		// tweens below animate.
		outer.GetComponent<tk2dSprite>().scale = Vector3.one * size;
		inner.GetComponent<tk2dSprite>().scale = Vector3.one * size;
		
		// One loop lasts 1 second: both rings grow in the first half and shrink back in the
		// second half, after 0.5 s.
		Sequence sequence = DOTween.Sequence();
		sequence.Append(outer.transform.DOScale(Vector3.one * 1.6f, 0.5f).SetEase(Ease.OutCubic));
		sequence.Join(inner.transform.DOScale(Vector3.one * 1.3f, 0.5f).SetEase(Ease.InOutCubic));
		// With its 0.5 s delay this tween runs from 0.5 s to 1 s and brings the inner ring back to
		// scale 1.
		sequence.Join(inner.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutCubic).SetDelay(.5f));
		sequence.Insert(0.5f, outer.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InCubic));
		// A loop count of -1 repeats the sequence without end.
		sequence.SetLoops(-1, LoopType.Restart);
		sequence.Play();
	}
	
	public void RemoveHighlight(GameObject obj)
	{
		if (!Highlights.ContainsKey(obj)) 
		{
			return;
		}
		// Destroying the container also destroys both ring children.
		Destroy(Highlights[obj]);
		Highlights.Remove(obj);
	}
	
	public void CleanAllHighlights()
	{
		foreach (KeyValuePair<GameObject, GameObject> pair in Highlights)
		{
			print (pair.Value);
			if (pair.Value != null)
			{
				Destroy(pair.Value);
			}
		}
		// Replacing the dictionary also drops targets whose containers were already destroyed.
		Highlights = new Dictionary<GameObject, GameObject>();
	}
}
