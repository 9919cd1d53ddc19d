/*
 * Runs a drag-to-scroll strip of character icons that wraps around. On press it records where the
 * container and the pointer started. While the press is held, `Update` moves `Container` by the
 * pointer's horizontal travel. A release with less than 15 world units of travel counts as a tap,
 * which raycasts to pick a character. Icons that leave the manager's bounds are moved one per
 * frame to the other end of the row. If the container drifts past its limits, it snaps back to x =
 * 75 and the icons return to the positions saved in `manager.scrollPositions`.
 */
using UnityEngine;
using DG.Tweening;

public class GoodiesScroll : MonoBehaviour 
{
	public Transform Container;
	public Camera UICamera;
	public GoodiesUIManager manager;
	
	private float containerStart;
	private float start;
	private bool isDown = false;
	private bool didSwipe = false;

	private void Start () 
	{
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		item.OnDown += HandleOnDown;
		item.OnRelease += HandleOnUp;
	}

	private void HandleOnDown()
	{
		containerStart = Container.localPosition.x;
		// Pointer x is taken in world units, as is every later comparison against `start`.
		start = UICamera.ScreenToWorldPoint(Input.mousePosition).x;
		isDown = true;
		didSwipe = false;
	}

	private void HandleOnUp()
	{
		isDown = false;
		if(!didSwipe)
		{
			CheckPressed();
		}
	}

	private void CheckPressed()
	{
		RaycastHit[] hits;
		Ray ray = UICamera.ScreenPointToRay(Input.mousePosition);
		hits = Physics.RaycastAll(ray);
		foreach (RaycastHit hit in hits)
		{
			
			// Skips the strip's own collider. The name of the hit object's parent is used as the
			// character name.
			if(hit.collider.name != "GoodiesScroll")
			{
				if(hit.transform.parent.name != manager.currentPageName)
				{
					manager.GoToCharacter(hit.transform.parent.name, false);
				}
			}
		}
	}

	public void AlphaObjects(string type)
	{
		foreach(Transform child in Container)
		{
			tk2dSprite sprite = child.Find("Pony").GetComponent<tk2dSprite>();
			DOTween.Kill(sprite.color);
			if(type == child.name)
			{
				// The matching child's Pony sprite darkens to grey, and every other Pony sprite
				// goes back to white.
				DOTween.To(()=>sprite.color, x=>sprite.color = x, new Color(.2f, .2f, .2f, 1), .25f).SetEase(Ease.OutQuad);
			}
			else
			{
				DOTween.To(()=>sprite.color, x=>sprite.color = x, new Color(1f, 1f, 1f, 1f), .25f).SetEase(Ease.OutQuad);
			}
		}
	}

	public void ScaleObjects(Transform target)
	{
		foreach(Transform child in Container)
		{
			DOTween.Kill(child);
			if(child == target)
			{
				// The target shrinks away while every other icon springs back to full size.
				child.DOScale(Vector3.zero, .25f).SetEase(Ease.InBack);
			}
			else
			{
				child.DOScale(Vector3.one, .25f).SetEase(Ease.OutBack);
			}
		}
	}

	private void Update()
	{
		ShiftIcons();
		if(isDown)
		{
			float dif = start - UICamera.ScreenToWorldPoint(Input.mousePosition).x;
			// For example, with `containerStart` 0, `start` 10 and the pointer now at 4, `dif` is
			// 6, so the container moves to -6 and follows the pointer left.
			float target = containerStart - dif;
			Container.localPosition = new Vector3(target, Container.localPosition.y, Container.localPosition.z);
			
			ShiftContainer();

			// Once travel reaches 15 units, the press stays a swipe even if the pointer comes
			// back, so release won't select anything.
			if(Mathf.Abs(dif) >= 15f)
			{
				didSwipe = true;
			}
		}
	}

	private void ShiftContainer()
	{
		if(Container.localPosition.x > (manager.scrollContainerRight + manager.scrollOffset + 75f))
		{
			ResetIcons();
			Container.localPosition = new Vector3(75f, Container.localPosition.y, Container.localPosition.z);
			// Drag origins are reset so the next frame measures from the snapped position rather
			// than jumping back.
			containerStart = Container.localPosition.x;
			start = UICamera.ScreenToWorldPoint(Input.mousePosition).x;
		}

		if(Container.localPosition.x < -manager.scrollContainerRight - 75f)
		{
			ResetIcons();
			Container.localPosition = new Vector3(75f, Container.localPosition.y, Container.localPosition.z);
			containerStart = Container.localPosition.x;
			start = UICamera.ScreenToWorldPoint(Input.mousePosition).x;
		}
	}

	private void ResetIcons()
	{
		foreach(var p in manager.scrollPositions)
		{
			p.Key.localPosition = p.Value;
		}
	}

	private void ShiftIcons()
	{
		foreach(Transform child in Container)
		{
			if(child.position.x < manager.scrollBoundLeft - manager.scrollOffset)
			{
				PositionIconRight(child);
				// The break limits this to one icon moved per frame.
				break;
			}
			if(child.position.x > manager.scrollBoundRight - manager.scrollOffset)
			{
				PositionIconLeft(child);
				break;
			}
		}
	}

	private void PositionIconRight(Transform target)
	{
		float maxPos = 0f;
		foreach(Transform child in Container)
		{
			if(child.localPosition.x > maxPos)
			{
				maxPos = child.localPosition.x;
			}
		}
		
		// Puts the icon one `scrollOffset` to the right of the rightmost icon. `maxPos` starts at
		// 0, so if every icon is at a negative x, it lands at `scrollOffset`.
		target.localPosition = new Vector3(maxPos + manager.scrollOffset, target.localPosition.y, target.localPosition.z);
	}

	private void PositionIconLeft(Transform target)
	{
		// Starts at 9999 so the first child below that becomes the minimum.
		float minPos = 9999f;
		foreach(Transform child in Container)
		{
			if(child.localPosition.x < minPos)
			{
				minPos = child.localPosition.x;
			}
		}

		target.localPosition = new Vector3(minPos - manager.scrollOffset, target.localPosition.y, target.localPosition.z);
	}
}
