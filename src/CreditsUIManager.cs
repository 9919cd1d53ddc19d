/*
 * Handles the credits screen, switching between tabs whose label and content share an index.
 * `ChangeTab` dims the unselected labels, fades in the chosen one, slides the shared `Tab` marker
 * under it, shows only the matching content and resets the scroll area. `Start` opens tab 0 before
 * the base setup runs, and the click handler selects a tab by finding the clicked header in
 * `Tabs`.
 */
using UnityEngine;
using DG.Tweening;

public class CreditsUIManager : UIManager 
{
	/// <summary>
	/// Index i of `Tabs` pairs with index i of `Contents`, so both arrays need the same order and
	/// length.
	/// </summary>
	public Transform[] Tabs;
	public GameObject[] Contents;
	public Transform Tab;
	public tk2dUIScrollableArea scroller;

	protected override void Start()
	{
		ChangeTab(0);
		base.Start();
	}

	protected override void HandleClick(tk2dUIItem clickedItem)
	{
		switch(clickedItem.name)
		{
		case "HomeButton":
			SoundManager.PlaySound("sfx1_interface_button", true, true, 0.0f, 1.0f, 1.0f, true);
			MainController.instance.FadeOutToScene("Home", 0f);
			break;
		// Goes straight to index 1 without playing the tap sound.
		case "LinkTab":
			ChangeTab(1);
			break;
		case "Header":
			SoundManager.PlaySound("sfx9_general_tap", true, true, 0.0f, 1.0f, 1.0f, true);
			for (int i = 0; i < Tabs.Length; i++) 
			{
				if(Tabs[i] == clickedItem.transform)
				{
					ChangeTab(i);
					break;
				}
			}
			break;
		}
	}

	void ChangeTab(int tabNum)
	{
		Transform tab = Tabs[tabNum];
		GameObject content = Contents[tabNum];

		foreach(Transform t in Tabs)
		{
			tk2dTextMesh txt = t.GetComponent<tk2dTextMesh>();
			// Stops any running fade first so quick clicks don't leave two tweens fighting over
			// the colour.
			DOTween.Kill(txt);
			if(t != tab)
			{
				DOTween.ToAlpha(()=>txt.color, x=> txt.color = x, 0.5f, .5f).SetEase(Ease.OutCubic);
			}
			else
			{
				DOTween.ToAlpha(()=>txt.color, x=> txt.color = x, 1f, .5f).SetEase(Ease.OutCubic);
			}
		}

		DOTween.Kill(Tab);
		Tab.DOMoveX(tab.position.x, .25f).SetEase(Ease.OutCubic);

		foreach(GameObject c in Contents)
		{
			if(c != content)
			{
				c.SetActive(false);
			}
			else
			{
				c.SetActive(true);
			}
		}

		// The visible content has changed, so the scroll goes back to the top and its length is
		// measured again.
		scroller.Value = 0f;
		scroller.ContentLength = scroller.MeasureContentLength();
	}
}
