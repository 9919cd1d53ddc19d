/*
 * Shows the photo files saved in the persistent data folder four to a page, with page dots, tabs
 * to flip pages, and per-frame trash and export buttons. Start snapshots the matching files into
 * StoredPhotos, sizes the page count, builds the dots and runs LoadPhotos, which fills the four
 * frames for currentPage and then updates the dots. The Animating flag is shared by page turns,
 * trash, export and close so that taps arriving while one of them is in progress are dropped.
 * StoredTextures holds the textures created for the visible page so CleanTextures can destroy them
 * before another page loads or the album closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;

public class PhotobookOverlay : MonoBehaviour {
	public tk2dUIItem[] items;
	public Transform PictureContainer;
	public Transform RightTab;
	public Transform LeftTab;
	public Transform[] DotFills;
	public GameObject Dot;
	public Transform DotContainer;
	public tk2dTextMesh PictureText;
	private int selectedIndex;
	private GameObject selectedPhoto;
	private int totalPhotos;
	private int totalPages;
	private int currentPage;
	/// <summary>
	/// Target frame size for a loaded photo; ShowPhoto divides it by the texture size to get the
	/// sprite scale.
	/// </summary>
	private Vector2 ThumbnailSize = new Vector2(630f, 471f);
	/// <summary>
	/// Maps each visible Photo object to the texture made for it, so the texture can be destroyed
	/// when the page changes.
	/// </summary>
	private Dictionary<GameObject, Texture2D> StoredTextures = new Dictionary<GameObject, Texture2D>();
	private bool Animating;
	/// <summary>
	/// Snapshot taken in SetupPhotos; photo n on page p is StoredPhotos[p * 4 + n]. Deleting a file
	/// does not remove its entry here.
	/// </summary>
	private List<FileInfo> StoredPhotos;

	/// <summary>
	/// The camera is stopped while the album is open and restarted in OnDisable, which also removes
	/// exactly the handlers added here.
	/// </summary>
	void OnEnable() {
		if (PhotoUIManager.instance != null) {
			PhotoUIManager.instance.zapparPhoto.StopCamera ();
		}
		if (items != null) {
			foreach (var item in items) {
				item.OnClickUIItem += HandleClick;
				item.OnDownUIItem += HandleDown;
				item.OnUpUIItem += HandleUp;
			}
		}
	}

	void OnDisable() {
		if (PhotoUIManager.instance != null) {
			PhotoUIManager.instance.zapparPhoto.StartCamera ();
		}
		if (items != null) {
			foreach (var item in items) {
				item.OnClickUIItem -= HandleClick;
				item.OnDownUIItem -= HandleDown;
				item.OnUpUIItem -= HandleUp;
			}
		}
	}

	void HandleDown (tk2dUIItem clickedItem)
	{
		// Killing the running tween first keeps a press and a release from animating the same
		// scale at once.
		clickedItem.transform.DOKill ();
		clickedItem.transform.DOScale (Vector3.one * 0.9f, 0.1f);
	}

	void HandleUp (tk2dUIItem clickedItem)
	{
		clickedItem.transform.DOKill ();
		clickedItem.transform.DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack, 10f);
	}

	private void HandleClick(tk2dUIItem clickedItem) {
		// Buttons are told apart by GameObject name; any other name does nothing.
		switch (clickedItem.name) {
		case "TrashButton":
			HandleTrash (clickedItem);
			break;
		case "ExportButton":
			HandleExport (clickedItem);
			break;
		case "CloseButton":
			HandleClose ();
			break;
		case "RightTabButton":
			TurnNextPage();
			break;
		case "LeftTabButton":
			TurnPreviousPage();
			break;
		}
	}

	private void UpdateText() {
		// The count is re-read from disk on each call, so after a delete it drops at once; seven
		// files show as "7/15".
		PictureText.text = GetPhotoCount () + "/" + 15;
		if (PhotoUIManager.instance != null) {
			PhotoUIManager.instance.UpdateText ();
		}
	}

	void Start () {
		SetupPhotos();
	}

	private void SetupPhotos() {
		UpdateText();
		UpdateStoredPhotos();
		totalPhotos = GetPhotoCount();
		// Four photos per page: 9 files give ceil(2.25) = 3 pages, and 0 files give 0 pages.
		totalPages = Mathf.CeilToInt (totalPhotos / 4f);
		SetupDots();
		StartCoroutine (LoadPhotos());
	}

	private void UpdateStoredPhotos() {
		StoredPhotos = new List<FileInfo>();
		string[] files = Directory.GetFiles(Application.persistentDataPath);
		foreach (string path in files) { 
			// The match is made against the full path, not only the file name.
			if (path.IndexOf("MLP_") != -1) {
				FileInfo f = new FileInfo(path);
				StoredPhotos.Add(f);
			}
		}
	}

	private int GetPhotoCount() {
		int count = 0;
		string[] files = Directory.GetFiles(Application.persistentDataPath);
		foreach (string path in files) { 
			if (path.IndexOf("MLP_") != -1) {
				count ++;
			}
		}
		return count;
	}

	/// <summary>
	/// Rebuilds one dot per page and shows or hides the page tabs. With zero or one page the tabs
	/// are shrunk away with their colliders off, and no dots are made.
	/// </summary>
	private void SetupDots() {
		foreach (Transform child in DotContainer) {
			Destroy(child.gameObject);
		}
		float spacing = 75f;
		if (totalPages <= 1) {
			currentPage = 0;
			RightTab.collider.enabled = false;
			LeftTab.collider.enabled = false;
			RightTab.DOScale(Vector3.zero, 0.25f).SetEase (Ease.OutQuad);
			LeftTab.DOScale(Vector3.zero, 0.25f).SetEase (Ease.OutQuad);
		} else  {
			// Keeps currentPage valid if the page count has shrunk.
			if (currentPage > totalPages - 1) {
				currentPage = totalPages - 1;
			}
			RightTab.collider.enabled = true;
			LeftTab.collider.enabled = true;
			RightTab.DOScale(Vector3.one, 0.25f).SetEase (Ease.OutQuad);
			LeftTab.DOScale(Vector3.one, 0.25f).SetEase (Ease.OutQuad);
			DotFills = new Transform[totalPages];
			for (var i = 0; i < totalPages; i++) {
				var newDot = Instantiate (Dot) as GameObject;
				newDot.name = "Dot";
				newDot.transform.parent = DotContainer;
				// Dots sit 75 units apart, so three pages give dots at x = 0, 75 and 150.
				newDot.transform.localPosition = new Vector3 (spacing * i, 0f, 0);
				//Find the dots fill to animate
				Transform dotFill = newDot.transform.Find ("Fill");
				dotFill.localScale = Vector3.zero;
				DotFills [i] = dotFill;
			}

			// A default Bounds is a zero-size box at the origin, so the origin is part of the
			// result. The container is then moved left by the half-width less 25.5 to center the
			// row.
			Bounds bounds = new Bounds ();
			Renderer[] childRenderers = DotContainer.GetComponentsInChildren<Renderer>(true);
			foreach (Renderer curr in childRenderers) {
				bounds.Encapsulate(curr.bounds);
			}
			var pos = bounds.extents.x - 25.5f;
			DotContainer.localPosition = new Vector3 (-pos, DotContainer.localPosition.y, DotContainer.localPosition.z);
		}
	}

	private void UpdateDots() {
		//Loop through and animate accordingly
		for (var i = 0; i < DotFills.Length; i++) {
			// Stops any scale tween still running on this fill before starting the new one.
			DOTween.Kill (DotFills [i]);
			if (i == currentPage) {
				DotFills [i].DOScale (Vector3.one, 0.25f).SetEase (Ease.OutBack);
			} else {
				DotFills [i].DOScale (Vector3.zero, 0.25f).SetEase (Ease.InBack);
			}
		}
	}

	/// <summary>
	/// Wraps from the last page to the first. Animating stays set until LoadPhotos finishes, so a
	/// second tap during loading is ignored.
	/// </summary>
	private void TurnNextPage() {
		if (Animating) {
			return;
		}
		Animating = true;
		SoundManager.PlaySound ("sfx_page_flip_01");
		currentPage ++;
		if (currentPage > totalPages - 1) {
			currentPage = 0;
		}
		StartCoroutine (LoadPhotos());
	}

	private void TurnPreviousPage() {
		if (Animating) {
			return;
		}
		Animating = true;
		SoundManager.PlaySound ("sfx_page_flip_02");
		// From the first page this wraps to the last.
		currentPage --;
		if (currentPage < 0) {
			currentPage = totalPages - 1;
		}
		StartCoroutine (LoadPhotos());
	}

	/// <summary>
	/// Fills frames 0 to 3 from StoredPhotos starting at currentPage * 4; page 2 uses entries 8 to
	/// 11. One photo is handled per frame, and Animating is cleared only at the end.
	/// </summary>
	private IEnumerator LoadPhotos() {
		Animating = true;
		CleanTextures ();
		// The previous page's textures were just destroyed; this waits for Unity to release unused
		// assets before new ones are loaded.
		yield return Resources.UnloadUnusedAssets();
		//Loop through the number of photos that can be stored per page.
		//If there is a photo, then load it and put it in the appropriate Frame.
		//If the photo does not exist, hide it.

		var currentPhoto = 0;
		var total = 4;
		var i = (currentPage * 4);

		while (currentPhoto < total) {
			// Entries past the end of the list, and entries whose file has since been deleted,
			// hide their frame instead.
			if (i < StoredPhotos.Count && File.Exists(StoredPhotos [i].FullName)) {
				var data = File.ReadAllBytes (StoredPhotos [i].FullName);
				// The 1x1 size is only a placeholder; LoadImage resizes the texture to the image
				// it decodes.
				var loadedTexture = new Texture2D (1, 1);
				loadedTexture.LoadImage (data);
				ShowPhoto (currentPhoto, loadedTexture);
			} else {
				HidePhoto (currentPhoto);
			}
			currentPhoto ++;
			i ++;
			yield return null;
		}
		yield return Resources.UnloadUnusedAssets();
		Animating = false;
		UpdateDots();
	}

	/// <summary>
	/// Deactivates every Photo object on the current page and destroys its texture, then starts an
	/// empty map for the next page.
	/// </summary>
	private void CleanTextures() {
		foreach (KeyValuePair<GameObject, Texture2D> entry in StoredTextures)
		{
			entry.Key.SetActive(false);
			Destroy(entry.Value);
		}
		StoredTextures = new Dictionary<GameObject, Texture2D>();
	}

	private void HidePhoto(int index) {
		Transform Frame = null;
		// Only indices 0 to 3 pick a frame; any other value leaves Frame null.
		switch (index) {
		case 0:
			Frame = PictureContainer.Find("Frame1");
			break;
		case 1:
			Frame = PictureContainer.Find("Frame2");
			break;
		case 2:
			Frame = PictureContainer.Find("Frame3");
			break;
		case 3:
			Frame = PictureContainer.Find("Frame4");
			break;
		}
		// Hides the picture and disables and shrinks both buttons, so an empty slot cannot be
		// trashed or exported.
		Frame.Find("Frame").Find ("Photo").gameObject.SetActive(false);
		Frame.Find("TrashButton").DOKill();
		Frame.Find("TrashButton").collider.enabled = false;
		Frame.Find("ExportButton").DOKill();
		Frame.Find("ExportButton").collider.enabled = false;
		Frame.Find ("TrashButton").DOKill();
		Frame.Find ("TrashButton").DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);
		Frame.Find ("ExportButton").DOKill();
		Frame.Find ("ExportButton").DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);
	}

	private void ShowPhoto(int index, Texture2D loadedTexture) {
		Transform Frame = null;
		tk2dSpriteFromTexture photoTexture = null;

		switch (index) {
		case 0:
			Frame = PictureContainer.Find("Frame1");
			break;
		case 1:
			Frame = PictureContainer.Find("Frame2");
			break;
		case 2:
			Frame = PictureContainer.Find("Frame3");
			break;
		case 3:
			Frame = PictureContainer.Find("Frame4");
			break;
		}
		photoTexture = (tk2dSpriteFromTexture)Frame.Find("Frame").Find ("Photo").GetComponent<tk2dSpriteFromTexture>();
		Frame.Find("TrashButton").collider.enabled = true;
		Frame.Find("ExportButton").collider.enabled = true;
		// Puts the export button back in its idle look in case an earlier export left the loader
		// showing.
		Frame.Find("ExportButton").Find("Icon").gameObject.SetActive(true);
		Frame.Find("ExportButton").Find("Loader").gameObject.SetActive(false);
		Frame.Find("TrashButton").DOKill();
		Frame.Find("TrashButton").DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack);
		Frame.Find("ExportButton").DOKill();
		Frame.Find("ExportButton").DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack);
		photoTexture.texture = loadedTexture;
		photoTexture.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		// With one pixel per unit, the scale set below maps the texture's pixel size straight onto
		// ThumbnailSize.
		photoTexture.spriteCollectionSize.pixelsPerMeter = 1;
		photoTexture.ForceBuild ();
		tk2dSprite texSprite = ((tk2dSprite)photoTexture.GetComponent<tk2dSprite>());
		// X and Y are scaled separately, so the photo always fills the frame: 1260x942 gives 0.5
		// by 0.5, and 1920x1080 gives about 0.33 by 0.44, which stretches it.
		var scaleX = (float)ThumbnailSize.x / loadedTexture.width;
		var scaleY = (float)ThumbnailSize.y / loadedTexture.height;
		texSprite.scale = new Vector3 (scaleX, scaleY, 1);
		var photoSprite = ((tk2dSprite)photoTexture.GetComponent<tk2dSprite>());
		// The photo starts fully transparent and fades in over 0.25 s after a 0.25 s delay.
		photoSprite.color = new Color(1,1,1,0);
		DOTween.ToAlpha (() => photoSprite.color, x => photoSprite.color = x, 1f, 0.25f).SetEase (Ease.OutQuad).SetDelay (0.25f);
		((tk2dSpriteFromTexture)photoTexture.GetComponent<tk2dSpriteFromTexture>()).gameObject.SetActive(true);
		// Add throws on a duplicate key; each LoadPhotos run begins with CleanTextures and uses
		// every frame at most once, so no key repeats.
		StoredTextures.Add(((tk2dSpriteFromTexture)photoTexture.GetComponent<tk2dSpriteFromTexture>()).gameObject, loadedTexture);
	}

	/// <summary>
	/// Leaves the album. Characters in the minor list share the generic photo scene, Celestia has only
	/// "PrincessCelestia-Photo", and other characters load "&lt;player&gt;-Photo" or the Season 2 variant.
	/// </summary>
	private void HandleClose() {
		// Animating is never cleared here. If the season is neither 1 nor 2, no scene loads and
		// later taps stay blocked.
		if (Animating) {
			return;
		}
		Animating = true;
		CleanTextures();
		Resources.UnloadUnusedAssets ();
		// Only the first current player decides which scene is loaded.
		var player = MainController.instance.CurrentPlayers[0];
		foreach (var character in SaveManager.MinorAvailableCharacters) {
			if (character == player) {
				if (MainController.instance.CalendarSeason == 1) {
					Application.LoadLevel("Generic-Photo");
				} else if (MainController.instance.CalendarSeason == 2) {
					Application.LoadLevel("Generic-Photo_Season2");
				}
				return;
			}
		}
		if (MainController.instance.CalendarSeason == 1 || player == "PrincessCelestia") {
			Application.LoadLevel(player + "-Photo");
		} else if (MainController.instance.CalendarSeason == 2) {
			Application.LoadLevel(player + "-Photo_Season2");
		}
	}

	/// <summary>
	/// Deletes the file behind the tapped frame and empties that frame. StoredPhotos, the page
	/// count and the dots are left as they are; LoadPhotos' File.Exists check hides this slot when
	/// the page is shown again.
	/// </summary>
	private void HandleTrash(tk2dUIItem clickedItem) {
		if (Animating) {
			return;
		}
		Animating = true;
		SoundManager.PlaySound ("sfx_trash_01");
		var pageOffset = currentPage * 4;
		var photoOffset = 0;
		//Determine which photo frame was clicked.
		if (clickedItem.transform.parent.name == "Frame1") {
			photoOffset = 0;
		}
		if (clickedItem.transform.parent.name == "Frame2") {
			photoOffset = 1;
		}
		if (clickedItem.transform.parent.name == "Frame3") {
			photoOffset = 2;
		}
		if (clickedItem.transform.parent.name == "Frame4") {
			photoOffset = 3;
		}
		selectedIndex = pageOffset + photoOffset;
		selectedPhoto = clickedItem.transform.parent.gameObject;
		//The path to the image file for deletion
		print ("Deleted Photo: " + StoredPhotos [selectedIndex].FullName);
		File.Delete (StoredPhotos [selectedIndex].FullName);
		//Hide the Photo
		selectedPhoto.transform.Find("Frame").Find ("Photo").gameObject.SetActive (false);
		//Update the counter
		UpdateText();

		Transform trashButton = selectedPhoto.transform.Find ("TrashButton");
		Transform exportButton = selectedPhoto.transform.Find ("ExportButton");
		trashButton.collider.enabled = false;
		exportButton.collider.enabled = false;

		trashButton.DOKill();
		trashButton.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);
		exportButton.DOKill();
		exportButton.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);

		// Animating is cleared straight away, since the shrink tweens need no wait.
		Animating = false;
	}

	private void HandleExport(tk2dUIItem clickedItem) {
		if (Animating) {
			return;
		}
		Animating = true;
		SoundManager.PlaySound ("sfx9_general_tap", true, true, 0, 0.9f, 0.5f);
		var pageOffset = currentPage * 4;
		var photoOffset = 0;
		//Determine which photo frame was clicked.
		if (clickedItem.transform.parent.name == "Frame1") {
			photoOffset = 0;
		}
		if (clickedItem.transform.parent.name == "Frame2") {
			photoOffset = 1;
		}
		if (clickedItem.transform.parent.name == "Frame3") {
			photoOffset = 2;
		}
		if (clickedItem.transform.parent.name == "Frame4") {
			photoOffset = 3;
		}
		selectedIndex = pageOffset + photoOffset;
		selectedPhoto = clickedItem.transform.parent.gameObject;
		//Disable the Export Button
		clickedItem.collider.enabled = false;
		clickedItem.transform.Find("Icon").gameObject.SetActive (false);
		clickedItem.transform.Find("Loader").gameObject.SetActive (true);
		// The success handler runs before the gallery save is requested, so the button hides and
		// Animating clears without waiting for the save to finish.
		HandleSaveSucceeded ();
		// Passes the photo's full file path and the fixed string "MLP".
		Prime31.EtceteraAndroid.saveImageToGallery(
			StoredPhotos[selectedIndex].FullName,
			"MLP"
		);
	}

	void HandleSaveSucceeded () {
		print ("Screenshot Save Succeeded");
		Transform exportButton = selectedPhoto.transform.Find ("ExportButton");
		SoundManager.PlaySound ("sfx_export_woosh_01");
		exportButton.DOKill();
		exportButton.DOScale (Vector3.zero, 0.5f).SetEase (Ease.InBack);
		Animating = false;
	}

	/// <summary>
	/// Undoes the changes HandleExport made to the button so the export can be tried again; the
	/// error text is not used.
	/// </summary>
	void HandleSaveFailed (string e) {
		print ("Screenshot Save Failed");
		Transform exportButton = selectedPhoto.transform.Find ("ExportButton");
		exportButton.collider.enabled = true;
		exportButton.Find ("Icon").gameObject.SetActive (true);
		exportButton.Find ("Loader").gameObject.SetActive (false);
		Animating = false;
	}
}
