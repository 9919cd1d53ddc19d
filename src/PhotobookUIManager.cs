/*
 * Builds a photo album screen from the image files in the app's persistent data folder whose paths
 * contain "MLP_". It shows them four per spread (two frames on each of two pages) and lets the
 * user flip pages, open one photo full size, delete it, or send it to the Android gallery.
 * SetupPhotos rebuilds everything from disk in this order: file list, page count, dots, fresh page
 * objects, then thumbnails for currentPage. A page turn is a chain of tween callbacks
 * (TurnNextPage or TurnPreviousPage, then SwapPage*, then CompleteTurn) that ends in LoadPhotos.
 * The handlers share the Animating flag to reject input while busy, and StoredTextures tracks
 * runtime textures so they can be destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using DG.Tweening;
using Prime31;

public class PhotobookUIManager : UIManager
{
	public GameObject FullFrame;
	/// <summary>
	/// Every instance of these two prefabs is renamed to PageLeft or PageRight and later located by
	/// that name under PageContainer, so all lookups here rely on those exact names.
	/// </summary>
	public GameObject PageLeft;
	public GameObject PageRight;
	public Transform PageContainer;
	public Transform RightTab;
	public Transform LeftTab;
	
	/// <summary>
	/// Holds the Fill child of each page dot, indexed by page number; it is rebuilt only when there
	/// is more than one page.
	/// </summary>
	public Transform[] DotFills;
	public GameObject Dot;
	public Transform DotContainer;
	
	public GameObject Prompt;
	public tk2dTextMesh PictureText;
	
	
	private GameObject fullframe;
	/// <summary>
	/// Position in StoredPhotos of the photo shown in the full-size overlay; export and delete both
	/// read it.
	/// </summary>
	private int fullIndex;
	
	private int totalPhotos;
	private int totalPages;
	/// <summary>
	/// Zero-based page shown; page p covers StoredPhotos entries p*4 through p*4+3.
	/// </summary>
	private int currentPage;
	
	/// <summary>
	/// Set while a page turn, photo load or overlay action runs; input handlers return early while
	/// it is true. A turn sets it, and LoadPhotos clears it once the turn's last tween has
	/// completed.
	/// </summary>
	private bool Animating;
	
	/// <summary>
	/// Target sizes in sprite units: with pixelsPerMeter at 1, a texture is scaled by these divided
	/// by its pixel size, so a 1260x942 image gets a thumbnail scale of 0.5 on each axis.
	/// </summary>
	private Vector2 ThumbnailSize = new Vector2(630,471);
	private Vector2 FullSize = new Vector2(1615,1210);
	
	/// <summary>
	/// Matching files from the last scan, in the order Directory.GetFiles returned them (this code
	/// does not sort them); thumbnail and overlay indices point into this list.
	/// </summary>
	private List<FileInfo> StoredPhotos;
	
	/// <summary>
	/// Maps each photo GameObject to the texture created for it at runtime. Such textures are not
	/// freed with their GameObject, so CleanupTextures destroys them. Add throws on an existing
	/// key, so each GameObject can be registered once.
	/// </summary>
	private Dictionary<GameObject,Texture2D> StoredTextures = new Dictionary<GameObject, Texture2D>();
	
	/// <summary>
	/// Dispatches on the clicked item's GameObject name; names not listed are ignored.
	/// </summary>
	protected override void HandleClick (tk2dUIItem clickedItem)
	{
		switch (clickedItem.name){
			case "HomeButton":
				SoundManager.PlaySound("sfx1_interface_button", true, true, 0, 1, 1, true);
				MainController.instance.FadeOutToScene("Home", 0f);
				break;
			case "CameraButton":
				break;
			case "RightTabButton":
				TurnNextPage();
				break;
			case "LeftTabButton":
				TurnPreviousPage();
				break;
			case "PromptCloseButton":
				ClosePrompt();
				break;
		}
	}
	
	private void UpdateText(){
		// Shows the count from a fresh directory scan over a fixed 15; for example, 7 matching
		// files display as "7/15".
		PictureText.text = GetPhotoCount().ToString() + "/" + 15.ToString();
	}
	
	protected override void Start(){
		SetupPhotos();
		base.Start();
	}
	
	protected override void Init(){
		base.Init();
	}
	
	/// <summary>
	/// Order matters here: the file list must exist before pages are counted, SetupDots clamps
	/// currentPage and rebuilds DotFills before UpdateDots reads them, and SetupPages must create
	/// the named pages before LoadPhotos fills them.
	/// </summary>
	private void SetupPhotos(){
		
		UpdateText();
		
		UpdateStoredPhotos();
		
		totalPhotos = GetPhotoCount();
		
		// Four photos per spread, rounded up: 9 photos give 3 pages, 4 give 1, and 0 give 0, which
		// SetupDots handles like a single page.
		totalPages = Mathf.CeilToInt(totalPhotos / 4f);
		
		SetupDots();
		UpdateDots();
		SetupPages();
		
		LoadPhotos();
		
	}
	
	private void UpdateStoredPhotos(){
		StoredPhotos = new List<FileInfo>();
		var info = Application.persistentDataPath;
    	
		// Get the names of all the files
		var files = Directory.GetFiles(info);
		
		// IndexOf is matched against the full path, so the marker can appear anywhere in it, not
		// only at the start of the file name.
		foreach (string file in files){
			int foundIndex = file.IndexOf("MLP_");
			if (foundIndex != -1){
				FileInfo curfile = new FileInfo(file);
				StoredPhotos.Add(curfile);
			}
		}
	}
	
	/// <summary>
	/// Rescans the folder with the same filter instead of reading StoredPhotos, so the two agree
	/// only if the folder is unchanged between scans.
	/// </summary>
	private int GetPhotoCount(){
		
		int count = 0;
		
		var info = Application.persistentDataPath;
		
		// Get the names of all the files
		var files = Directory.GetFiles(info);
		
		foreach (string file in files){
			int foundIndex = file.IndexOf("MLP_");
			if (foundIndex != -1){
				count++;
			}
		}
		
		return count;
		
	}
	
	private void SetupDots(){
		
		foreach (Transform child in DotContainer) {
        	GameObject.Destroy(child.gameObject);
    	}
		
		float dotGapPx = 75;
		
		
		// With zero or one page there is nothing to flip to: the page resets to 0, and both tabs
		// lose their colliders and shrink away.
		if (totalPages <= 1){
			currentPage = 0;
			RightTab.collider.enabled = false;
			LeftTab.collider.enabled = false;
			RightTab.DOScale(Vector3.zero,0.25f).SetEase(Ease.OutQuad);
			LeftTab.DOScale(Vector3.zero,0.25f).SetEase(Ease.OutQuad);
		} else {
			
			// Clamps after a deletion shrinks the book; for example, being on page 2 when the page
			// count drops from 3 to 2 moves to page 1.
			if (currentPage > totalPages - 1){
				currentPage = totalPages - 1;
			}
			
			RightTab.collider.enabled = true;
			LeftTab.collider.enabled = true;
			
			RightTab.DOScale(Vector3.one,0.25f).SetEase(Ease.OutQuad);
			LeftTab.DOScale(Vector3.one,0.25f).SetEase(Ease.OutQuad);
			
			DotFills = new Transform[totalPages];
			for (int i = 0; i < totalPages; i++){
				GameObject newDot = Instantiate(Dot) as GameObject;
				newDot.name = "Dot";
				newDot.transform.parent = DotContainer;
				// Dots sit 75 units apart from the container origin, so 3 pages place them at x =
				// 0, 75 and 150.
				newDot.transform.localPosition = new Vector3(dotGapPx * i, 0, 0);
				
				Transform fill = newDot.transform.Find("Fill");
				fill.localScale = Vector3.zero;
				
				DotFills[i] = fill;
			}
			
			// A default Bounds is a zero-size box at the origin, so Encapsulate also includes the
			// origin; the container is then shifted left by the measured half-width less 25.5.
			Bounds bounds = new Bounds();
			
			foreach (Renderer render in DotContainer.GetComponentsInChildren<Renderer>(true)){
				bounds.Encapsulate(render.bounds);
			}
			
			float extent = bounds.extents.x - 25.5f;
			DotContainer.localPosition = new Vector3(-extent, DotContainer.localPosition.y, DotContainer.localPosition.z);
			
		}
	}
	
	/// <summary>
	/// Kills any running scale tween on each fill first so that repeated turns don't overlap; the
	/// current page's fill grows to full size and all others shrink to zero.
	/// </summary>
	private void UpdateDots(){
		for (int i = 0; i < DotFills.Length; i++){
			DG.Tweening.DOTween.Kill(DotFills[i],false);
			if (i == currentPage){
				DotFills[i].DOScale(Vector3.one,0.25f).SetEase(Ease.OutBack);
			} else {
				DotFills[i].DOScale(Vector3.zero,0.25f).SetEase(Ease.InBack);
			}
		}
	}
	
	/// <summary>
	/// For each texture-built sprite under t, destroys its tracked texture and drops its entry. The
	/// break is required: removing from the dictionary during enumeration would make the next
	/// iteration throw.
	/// </summary>
	private void CleanupTextures(Transform t){
		foreach (tk2dSpriteFromTexture texSprite in t.GetComponentsInChildren<tk2dSpriteFromTexture>(true)){
			foreach (KeyValuePair<GameObject, Texture2D> curPair in StoredTextures){
				if (texSprite.gameObject == curPair.Key){
					Destroy(curPair.Value);
					StoredTextures.Remove(curPair.Key);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Old pages are renamed before Destroy because Destroy takes effect only at the end of the
	/// frame; without the rename, the Find calls in ShowPhoto would still return the dying pages.
	/// </summary>
	private void SetupPages(){
		
		GameObject oldPage = null;
		
		if (PageContainer.Find("PageLeft")){
			oldPage = PageContainer.Find("PageLeft").gameObject;
			oldPage.name = "OldPageLeft";
			CleanupTextures(oldPage.transform);
			Destroy(oldPage);
		}
		
		if (PageContainer.Find("PageRight")){
			oldPage = PageContainer.Find("PageRight").gameObject;
			oldPage.name = "OldPageRight";
			CleanupTextures(oldPage.transform);
			Destroy(oldPage);
		}

		GameObject newPage = Instantiate(PageLeft) as GameObject;
		newPage.name = "PageLeft";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(3, 58, -1);

		newPage = Instantiate(PageRight) as GameObject;
		newPage.name = "PageRight";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(12, 58, -1);
		
		
	}
	
	/// <summary>
	/// First half of a forward turn: the right page is renamed so a blank replacement can take the
	/// PageRight name behind it, then rotated edge-on to 90 degrees before SwapPageNext runs. With
	/// 3 pages, next from page 2 wraps to page 0.
	/// </summary>
	private void TurnNextPage(){
		if (Animating){ return; }
		Animating = true;
		
		SoundManager.PlaySound("sfx_page_flip_01", true, true, 0, 1.0f, 1.0f, true);
		
		currentPage++;
		if (currentPage > totalPages - 1){
			currentPage = 0;
		}
		
		Transform Page = PageContainer.Find("PageRight");
		Page.name = "PageRightOld";
		
		Page.DOLocalRotate(new Vector3(0,90,0), 0.5f).SetEase(Ease.InQuad).OnComplete(()=> {
			SwapPageNext(Page.gameObject);
		});	
		
		
		// The turning page's sprites and its own renderer go to sorting layers apart from the
		// fresh page on Default; the draw order among these layers comes from the project's layer
		// settings.
		foreach (tk2dSprite sprite in Page.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Turn";
		}
		Page.renderer.sortingLayerName = "Photo";
		
		
		GameObject newPage = Instantiate(PageRight) as GameObject;
		newPage.name = "PageRight";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(12, 58, -1);
		
		foreach (tk2dSprite sprite in newPage.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Default";
		}
	}
	
	/// <summary>
	/// Mirror of TurnNextPage for the left page, rotating to -90 degrees; with 3 pages, previous
	/// from page 0 wraps to page 2.
	/// </summary>
	private void TurnPreviousPage(){
		if (Animating){ return; }
		Animating = true;
		
		SoundManager.PlaySound("sfx_page_flip_02", true, true, 0, 1.0f, 1.0f, true);
		
		currentPage--;
		if (currentPage < 0){
			currentPage = totalPages - 1;
		}
		
		Transform Page = PageContainer.Find("PageLeft");
		Page.name = "PageLeftOld";
		
		Page.DOLocalRotate(new Vector3(0,-90,0), 0.5f).SetEase(Ease.InQuad).OnComplete(()=> {
			SwapPagePrevious(Page.gameObject);
		});	
		
		foreach (tk2dSprite sprite in Page.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Turn";
		}
		Page.renderer.sortingLayerName = "Photo";
		
		GameObject newPage = Instantiate(PageLeft) as GameObject;
		newPage.name = "PageLeft";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(3, 58, -1);
		
		foreach (tk2dSprite sprite in newPage.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Default";
		}
		
	}
	
	
	/// <summary>
	/// Second half of a forward turn: the dots update now that currentPage has changed, and the
	/// edge-on old right page is freed. A new PageLeft then starts at -90 degrees and rotates flat
	/// over the old left page, which is renamed so that Find returns the new one.
	/// </summary>
	private void SwapPageNext(GameObject gameObj){
		UpdateDots();
		CleanupTextures(gameObj.transform);
		Destroy(gameObj);
		
		GameObject PageLeftOld = PageContainer.Find("PageLeft").gameObject;
		PageLeftOld.name = "PageLeftOld";
		
		foreach (tk2dSprite sprite in PageLeftOld.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Default";
		}
		
		GameObject newPage = Instantiate(PageLeft) as GameObject;
		newPage.name = "PageLeft";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(3, 58, -1);
		newPage.transform.localRotation = Quaternion.Euler(0,-90,0);
		
		foreach (tk2dSprite sprite in newPage.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Turn";
		}
		newPage.renderer.sortingLayerName = "Photo";
		
		newPage.transform.DOLocalRotate(new Vector3(0,0,0), 0.5f).SetEase(Ease.OutQuad).OnComplete(()=> {
			CompleteTurn(PageLeftOld, newPage, PageContainer.Find("PageRight").gameObject);
		});	
		
	}
	
	/// <summary>
	/// Mirror of SwapPageNext: frees the old left page and rotates a new PageRight in from 90
	/// degrees over the old right page.
	/// </summary>
	private void SwapPagePrevious(GameObject gameObj){
		UpdateDots();
		CleanupTextures(gameObj.transform);
		Destroy(gameObj);
		
		GameObject PageRightOld = PageContainer.Find("PageRight").gameObject;
		PageRightOld.name = "PageRightOld";
		
		foreach (tk2dSprite sprite in PageRightOld.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Default";
		}
		
		GameObject newPage = Instantiate(PageRight) as GameObject;
		newPage.name = "PageRight";
		newPage.transform.parent = PageContainer;
		newPage.transform.localPosition = new Vector3(12, 58, -1);
		newPage.transform.localRotation = Quaternion.Euler(0,90,0);
		
		foreach (tk2dSprite sprite in newPage.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Turn";
		}
		newPage.renderer.sortingLayerName = "Photo";
		
		newPage.transform.DOLocalRotate(new Vector3(0,0,0), 0.5f).SetEase(Ease.OutQuad).OnComplete(()=> {
			CompleteTurn(PageRightOld, newPage, PageContainer.Find("PageLeft").gameObject);
		});	
	}
	
	/// <summary>
	/// Sets the new page and the opposite page to their resting layers (sprites on Photo, page
	/// renderer on Default), frees the covered page, and then fills the spread; LoadPhotos clears
	/// Animating, which ends the turn.
	/// </summary>
	private void CompleteTurn(GameObject gameObj, GameObject newObj, GameObject adjustObj){
		foreach (tk2dSprite sprite in adjustObj.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Photo";
		}
		adjustObj.renderer.sortingLayerName = "Default";
		
		foreach (tk2dSprite sprite in newObj.GetComponentsInChildren<tk2dSprite>(true)){
			sprite.renderer.sortingLayerName = "Photo";
		}
		newObj.renderer.sortingLayerName = "Default";
		
		CleanupTextures(gameObj.transform);
		Destroy(gameObj);
		
		LoadPhotos();
	}
	
	/// <summary>
	/// Reads up to four files starting at currentPage*4 into slots 0 to 3; the last page may fill
	/// fewer slots, for example 9 photos on page 2 fill only slot 0. Files are read synchronously.
	/// </summary>
	private void LoadPhotos(){
		
		Animating = true;
		
		int index = 0;
		int maxIndex = 4;
		int fileIndex = currentPage * 4;

		while (index < maxIndex && fileIndex < StoredPhotos.Count){
			byte[] fileData;
			fileData = File.ReadAllBytes(StoredPhotos[fileIndex].FullName);
			// LoadImage resizes the 1x1 placeholder to the decoded image's dimensions.
			Texture2D loadedTexture = new Texture2D(1,1);
			loadedTexture.LoadImage(fileData);

			ShowPhoto(index, loadedTexture);
			
			index++;
			fileIndex++;
		}
		
		// Lets Unity release assets that are no longer referenced after the earlier texture
		// destruction.
		Resources.UnloadUnusedAssets();
		Animating = false;
		
	}
	
	/// <summary>
	/// Slots 0 and 1 are the left page's Frame1 and Frame2; slots 2 and 3 are the right page's.
	/// </summary>
	private void ShowPhoto(int index, Texture2D loadedTexture){
		Transform rightPage = PageContainer.Find("PageRight");
		Transform leftPage = PageContainer.Find("PageLeft");
		
		tk2dSprite sprite = null;
		tk2dSpriteFromTexture spriteFromTexture = null;
		
		switch (index){
			case 0:
				sprite = leftPage.Find("Frame1").Find("Loader").GetComponent<tk2dSprite>();
				spriteFromTexture = leftPage.Find("Frame1").Find("Photo").GetComponent<tk2dSpriteFromTexture>();
				break;
			case 1:
				sprite = leftPage.Find("Frame2").Find("Loader").GetComponent<tk2dSprite>();
				spriteFromTexture = leftPage.Find("Frame2").Find("Photo").GetComponent<tk2dSpriteFromTexture>();
				break;
			case 2:
				sprite = rightPage.Find("Frame1").Find("Loader").GetComponent<tk2dSprite>();
				spriteFromTexture = rightPage.Find("Frame1").Find("Photo").GetComponent<tk2dSpriteFromTexture>();
				break;
			case 3:
				sprite = rightPage.Find("Frame2").Find("Loader").GetComponent<tk2dSprite>();
				spriteFromTexture = rightPage.Find("Frame2").Find("Photo").GetComponent<tk2dSpriteFromTexture>();
				break;
		}
		
		spriteFromTexture.texture = loadedTexture;
		spriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		spriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1.0f;
		spriteFromTexture.ForceBuild();
		
		tk2dSprite photoSprite = spriteFromTexture.GetComponent<tk2dSprite>();
		// Scaling each axis separately makes every thumbnail exactly ThumbnailSize, stretching
		// images whose aspect ratio differs from 630:471.
		float XScale = (float)ThumbnailSize.x / loadedTexture.width;
		float YScale = (float)ThumbnailSize.y / loadedTexture.height;
		photoSprite.scale = new Vector3(XScale, YScale, 1);

		spriteFromTexture.GetComponent<tk2dUIItem>().OnClickUIItem += HandlePhotoClick;
		
		// The loader fades out over 0.25 s while the photo, starting fully transparent, fades in
		// over the next 0.25 s after a delay.
		DG.Tweening.DOTween.ToAlpha(()=> sprite.color, x => sprite.color = x, 0, 0.25f).SetEase(Ease.OutQuad);
		
		photoSprite.color = new Color(1,1,1,0);
		DG.Tweening.DOTween.ToAlpha(()=> photoSprite.color, x => photoSprite.color = x, 1f, 0.25f).SetEase(Ease.OutQuad).SetDelay(0.25f);
		
		spriteFromTexture.gameObject.SetActive(true);
		
		StoredTextures.Add(spriteFromTexture.gameObject, loadedTexture);
	}
	
	/// <summary>
	/// Recovers the list index from the hierarchy Photo, then FrameN, then PageLeft or PageRight;
	/// for example, Frame1 on the right page while on page 2 gives 2*4 + 2 = 10.
	/// </summary>
	private void HandlePhotoClick(tk2dUIItem clickedItem){
		if (Animating){ return; }
		Animating = true;
		
		SoundManager.PlaySound("sfx3_help_exit", true, true, 0, 1.0f, 1.0f, true);
		int baseCount = currentPage * 4;
		
		string parentPage;
		string parentObject;
		
		int index = 0;
		
		parentPage = clickedItem.transform.parent.parent.name;
		parentObject = clickedItem.transform.parent.name;
		
		if (parentPage == "PageLeft" && parentObject == "Frame1"){ index = 0; }
		if (parentPage == "PageLeft" && parentObject == "Frame2"){ index = 1; }
		if (parentPage == "PageRight" && parentObject == "Frame1"){ index = 2; }
		if (parentPage == "PageRight" && parentObject == "Frame2"){ index = 3; }
		
		ShowFullPhoto(baseCount, index);
	}
	
	/// <summary>
	/// Builds the overlay at z -150, grows every part from zero scale over 0.25 s, and darkens the
	/// backdrop to 0.75 alpha over 0.125 s. It reloads the file at full resolution instead of
	/// reusing the thumbnail texture. Close and trash share one handler, which tells them apart by
	/// name.
	/// </summary>
	private void ShowFullPhoto(int baseIndex, int index){
		
		fullIndex = baseIndex + index;
		
		fullframe = Instantiate(FullFrame) as GameObject;
		fullframe.name = "FullFrame";
		fullframe.transform.parent = PageContainer;
		fullframe.transform.localPosition = new Vector3(0, 0, -150);

		Transform dotted = fullframe.transform.Find("Dotted");
		Transform loader = fullframe.transform.Find("Loader");
		Transform close = fullframe.transform.Find("CloseButton");
		Transform trash = fullframe.transform.Find("TrashButton");
		Transform export = fullframe.transform.Find("ExportButton");
		Transform photo = fullframe.transform.Find("Photo");
		tk2dSprite frame = fullframe.transform.GetComponent<tk2dSprite>();
		
		tk2dSlicedSprite fade = fullframe.transform.Find("Fade").GetComponent<tk2dSlicedSprite>();
		fade.color = new Color(0,0,0,0);
		
		dotted.localScale = Vector3.zero;
		loader.localScale = Vector3.zero;
		photo.localScale = Vector3.zero;
		frame.scale = Vector3.zero;
		
		close.localScale = Vector3.zero;
		trash.localScale = Vector3.zero;
		export.localScale = Vector3.zero;
		
		photo.gameObject.SetActive(true);
		loader.gameObject.SetActive(false);
		
		float animDur = 0.25f;
		
		dotted.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);
		loader.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);
		photo.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);
		
		close.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);
		trash.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);
		export.DOScale(Vector3.one, animDur).SetEase(Ease.OutQuad);

		DG.Tweening.DOTween.To(()=> frame.scale, x => frame.scale = x, Vector3.one, animDur).SetEase(Ease.OutQuad);
		DG.Tweening.DOTween.ToAlpha(()=> fade.color, x => fade.color = x, 0.75f, animDur*0.5f).SetEase(Ease.OutQuad);
		
		close.GetComponent<tk2dUIItem>().OnClickUIItem += HandleFullFrameClose;
		trash.GetComponent<tk2dUIItem>().OnClickUIItem += HandleFullFrameClose;
		export.GetComponent<tk2dUIItem>().OnClickUIItem += HandleExport;
		
		RestoreButtonUpDown(close.GetComponent<tk2dUIItem>());
		RestoreButtonUpDown(trash.GetComponent<tk2dUIItem>());

		
		
		tk2dSpriteFromTexture spriteFromTexture = fullframe.transform.Find("Photo").GetComponent<tk2dSpriteFromTexture>();
		
		byte[] fileData;
		fileData = File.ReadAllBytes(StoredPhotos[fullIndex].FullName);
		Texture2D loadedTexture = new Texture2D(1,1);
		loadedTexture.LoadImage(fileData);
		
		
		spriteFromTexture.texture = loadedTexture;
		spriteFromTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		spriteFromTexture.spriteCollectionSize.pixelsPerMeter = 1.0f;
		spriteFromTexture.ForceBuild();
		
		tk2dSprite photoSprite = spriteFromTexture.GetComponent<tk2dSprite>();
		
		// Scaled like the thumbnails but to FullSize, so a 1615x1210 image gets a scale of 1.
		float XScale = (float)FullSize.x / loadedTexture.width;
		float YScale = (float)FullSize.y / loadedTexture.height;
		photoSprite.scale = new Vector3(XScale, YScale, 1);
		
		StoredTextures.Add(spriteFromTexture.gameObject, loadedTexture);
		
		Animating = false;
	}
	
	/// <summary>
	/// Disables the button and shows its loader, then calls HandleSaveSucceeded directly, which
	/// shrinks the button and clears Animating, before passing the file path to
	/// EtceteraAndroid.saveImageToGallery.
	/// </summary>
	private void HandleExport(tk2dUIItem clickedItem){
		if (Animating){ return; }
		Animating = true;
		
		SoundManager.PlaySound("sfx9_general_tap", true, true, 0, 0.9f, 0.5f, true);
		
		clickedItem.collider.enabled = false;
		clickedItem.transform.Find("Icon").gameObject.SetActive(false);
		clickedItem.transform.Find("Loader").gameObject.SetActive(true);
		HandleSaveSucceeded();
		
		EtceteraAndroid.saveImageToGallery(StoredPhotos[fullIndex].FullName, "MLP");
	}
	
	private void HandleSaveSucceeded(){
		print ("Screenshot Save Succeeded");
		
		Transform export = fullframe.transform.Find("ExportButton");
		
		SoundManager.PlaySound("sfx_export_woosh_01", true, true, 0, 1.0f, 1.0f, true);
		
		DG.Tweening.DOTween.Kill(export,false);
		export.DOScale(Vector3.zero,0.5f).SetEase(Ease.InBack);
		Animating = false;
	}
	
	/// <summary>
	/// Returns the export button to a clickable state with its icon visible and clears Animating.
	/// </summary>
	private void HandleSaveFailed(string s){
		print ("Screenshot Save Failed");
		
		Transform export = fullframe.transform.Find("ExportButton");
		export.collider.enabled = true;
		export.Find("Icon").gameObject.SetActive(true);
		export.Find("Loader").gameObject.SetActive(false);
		Animating = false;
	}
	
	/// <summary>
	/// Trash deletes the file on disk and rebuilds the book through UpdatePhotoBook, and Animating
	/// stays set until LoadPhotos clears it; the other button only frees the overlay's texture and
	/// destroys the overlay.
	/// </summary>
	private void HandleFullFrameClose(tk2dUIItem clickedItem){
		if (Animating){ return; }
		
		
		if (clickedItem.name == "TrashButton"){ 
			
			SoundManager.PlaySound("sfx_trash_01", true, true, 0, 1.0f, 1.0f, true);
			Animating = true;
			
			print ("Deleted Photo: " + StoredPhotos[fullIndex].FullName);
			File.Delete(StoredPhotos[fullIndex].FullName);
			UpdatePhotoBook();
			
		} else {
			SoundManager.PlaySound("sfx8_invites_next", true, true, 0, 1.0f, 1.0f, true);
			
			CleanupTextures(fullframe.transform);
			Destroy(fullframe);
		}
		
		
	}
	
	private void ClosePrompt(){
		
		Prompt.SetActive(false);
		
	}
	
	/// <summary>
	/// Because StoredPhotos is rebuilt from the folder, entries after a deleted file move down one
	/// index, and SetupDots clamps or resets currentPage to fit the new page count.
	/// </summary>
	private void UpdatePhotoBook(){
		if (fullframe != null){
			CleanupTextures(fullframe.transform);
			Destroy(fullframe);
		}
		ClosePrompt();
		SetupPhotos();
	}
	
}
