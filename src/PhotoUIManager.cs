/*
 * Runs a photo screen: a button press starts a coroutine that hides the UI, stops the camera feed,
 * writes a preview screenshot and a full-size screenshot to the persistent data folder, then shows
 * the preview with a flash and an animated export button before restoring the UI and camera. Saved
 * photos are files whose path contains "MLP_", counted against a cap of 15. The shared Animating
 * flag makes flip, export and capture ignore presses while one of them is running. StoredTextures
 * keeps the loaded preview textures so they can be destroyed when the screen is disabled or a new
 * preview loads.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class PhotoUIManager: UIManager
{
    /// <summary>
    /// Photo cap used by UpdateText and CheckFull; CheckPhotos compares against its own literal 15.
    /// </summary>
    const int MAXPHOTOS = 15;

    /// <summary>
    /// Computed once by CheckFlip in Start; TakePicture uses it to restore FlipBtn after hiding it
    /// for the capture.
    /// </summary>
    bool flipAvailable=false;
    // The supporting sliced sprite that contains the flash behind the camera effect
    public tk2dSlicedSprite Flash;
    // The preview GameObject for Photos
    public GameObject Preview;
    public Zappar.ZapparTexture zapparPhoto;
    // The Anchor position of the Photo in the Preview scene
    public Transform Anchor;
    // The export button shown with the preview
    public Transform Export;
    // The remaining space tag
    public tk2dTextMesh PictureText;
    /// <summary>
    /// Full path of the latest full-size screenshot, set by Screenshot and passed to the gallery
    /// save in HandleExport; empty until a photo is taken.
    /// </summary>
    string lastPath = string.Empty;
    /// <summary>
    /// Lock shared by HandleFlip, HandleExport and TakePicture; cleared by AnimatingComplete,
    /// HandleSaveSucceeded, HandleSaveFailed and the early exits in TakePicture.
    /// </summary>
    bool Animating = false;

    /// <summary>
    /// Set true at the end of each completed TakePicture.
    /// </summary>
    public bool DidVisit = false;

    public GameObject FlipBtn;

    // Hidden Variables
    public static PhotoUIManager instance { get { return _instance; } }
    static PhotoUIManager _instance;
    /// <summary>
    /// Maps the preview sprite object to the runtime texture made for it, because a Texture2D
    /// created in code must be destroyed explicitly to free its memory.
    /// </summary>
    Dictionary<GameObject, Texture2D> StoredTextures = new Dictionary<GameObject, Texture2D>();

    protected override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    protected override void Start()
    {
        // Hide the Export elements
        Export.gameObject.SetActive(false);
        // Hide the Preview
        Preview.SetActive(false);

        // Update the Photo Counter
        UpdateText();
        CheckFlip();

        base.Start();
        // While tutorial "spike_32" is unseen, the pullout menu starts hidden.
        if(!SaveManager.GetTutorialSeen("spike_32"))
        {
            PulloutMenu.instance.HideMenu();
        }
    }

    protected override void OnDisable()
    {
        // Frees preview textures every time this screen is disabled.
        CleanTextures();
        base.OnDisable();
    }

    // Once the individual UIManager has been activated
    protected override void Init()
    {
        // If the ZapparVideo on the camera's parent reports no camera support, the user goes to
        // the landing screen; otherwise, when CallTutorial for "spike_20" returns false, the first
        // player's voice-over plays, e.g. player "Abc" plays "abc_27".
        if(!(zapparPhoto.transform.parent.GetComponent<ZapparVideo>().isZapparAvailable))
        {
            PulloutMenu.instance.GoToLanding();
        }
        else
        {
            if (!TutorialManager.instance.CallTutorial("spike_20", true))
            {
                string who = MainController.instance.CurrentPlayers[0];
                SoundManager.PlayVoiceOver(who.ToLower() + "_27", who);
            }
        }
        // Run the base Init
        base.Init();
    }

    void CheckFlip()
    {
        // Cameras 0 and 1 index camerasAvailable; flip is offered when the other camera is
        // available, and any other deviceCamera value leaves flipAvailable as it was.
        if (zapparPhoto.deviceCamera == 0)
        {
            if (zapparPhoto.camerasAvailable[1] == false) 
            {
                flipAvailable = false;
            }
            else 
            {
                flipAvailable = true;
            }
        }
        else if(zapparPhoto.deviceCamera == 1)
        {
            if (zapparPhoto.camerasAvailable[0] == false) 
            {
                flipAvailable = false;
            }
            else 
            {
                flipAvailable = true;
            }
        }

        FlipBtn.SetActive(flipAvailable);
    }

    protected override void HandleClick(tk2dUIItem clickedItem)
    {
        // Dispatches on the clicked GameObject's name; other names do nothing.
        switch(clickedItem.name)
        {
            // The Flip Button
        case "FlipButton":
            HandleFlip();
            break;
            
            // The Camera Button
        case "TakePictureButton":
            // Runs as a coroutine because the capture waits across frames for screenshot files to
            // appear.
            StartCoroutine(TakePicture(clickedItem.gameObject));
            break;
            
            // The Export Button
        case "ExportButton":
            HandleExport();
            break;
        }

    }
    // Handle flip button press
    void HandleFlip()
    {
        if (Animating)
        {
            return;
        }
        Animating = true;

        // The feed is stopped before deviceCamera changes and restarted after, so the new index
        // takes effect on start.
        zapparPhoto.StopCamera();

        if (zapparPhoto.deviceCamera == 0)
        {
            zapparPhoto.deviceCamera = 1;
        }
        else if (zapparPhoto.deviceCamera == 1)
        {
            zapparPhoto.deviceCamera = 0;
        }
        zapparPhoto.StartCamera();

        Animating = false;
    }
    // Handle export button press
    void HandleExport()
    {
        if (Animating)
        {
            return;
        }
        Animating = true;
        SoundManager.PlaySound("sfx9_general_tap", true, true, 0f, 0.9f, 0.5f, true);

        // Disables the collider and swaps the icon for a loader so the button can't be tapped
        // again mid-save.
        Export.collider.enabled = false;
        Export.Find("Icon").gameObject.SetActive(false);
        Export.Find("Loader").gameObject.SetActive(true);

        // Success handling runs before the gallery call, so the button shrinks and Animating
        // clears without waiting for the save's outcome.
        HandleSaveSucceeded();

        // Copies the full-size screenshot at lastPath into the Android gallery through the Prime31
        // plugin, with "MLP" as the second argument.
        Prime31.EtceteraAndroid.saveImageToGallery(lastPath, "MLP");
    }

    void HandleSaveSucceeded()
    {
        Debug.Log("Screenshot Save Succeeded");
        SoundManager.PlaySound("sfx_export_woosh_01");

        // Kills the grow tween from LoadPreview so it can't override this shrink.
        DOTween.Kill(Export);
        Export.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);

        Animating = false;
    }

    /// <summary>
    /// Returns the export button to its tappable state: collider on, icon shown, loader hidden.
    /// </summary>
    void HandleSaveFailed(string s)
    {
        Debug.Log("Screenshot Save Failed");
        Export.collider.enabled = true;
        Export.Find("Icon").gameObject.SetActive(true);
        Export.Find("Loader").gameObject.SetActive(false);

        Animating = false;
    }

    void CleanTextures()
    {
        foreach(KeyValuePair<GameObject, Texture2D> go in StoredTextures)
        {
            go.Key.SetActive(false);
            GameObject.Destroy(go.Value);
        }
        // Replaced after the loop, since changing the dictionary inside the foreach would throw.
        StoredTextures = new Dictionary<GameObject, Texture2D>();
    }

    void LoadPreview()
    {
        // Destroys the previous preview texture before loading the new one.
        CleanTextures();
        
        // Reset the Preview Image so that it's loaded correctly
        Preview.SetActive(true);

        // Grab the backdrop
        tk2dSlicedSprite sprite = Preview.transform.Find("BG").GetComponent<tk2dSlicedSprite>();

        // Calculate the edges
        float w = sprite.dimensions.x - 40;
        // Leaves a 20-unit margin per side, e.g. a 600x400 backdrop gives a 560x360 target box.
        float h = sprite.dimensions.y - 40;
        
        // Load the File from the save directory
        string path = Application.persistentDataPath + "/" + "Preview.png";
        byte[] fileData = File.ReadAllBytes(path);
        // The 1x1 size is a placeholder; LoadImage resizes the texture to the PNG's dimensions.
        Texture2D texture = new Texture2D(1,1);
        texture.LoadImage(fileData);
        
        // Find the actual Photo
        tk2dSpriteFromTexture photo = Preview.transform.Find("Photo").GetComponent<tk2dSpriteFromTexture>();
        photo.texture = texture;
        photo.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        // One pixel per unit makes the sprite's size equal the texture's pixel size, so the scales
        // below map pixels straight to the box.
        photo.spriteCollectionSize.pixelsPerMeter = 1.0f;
        photo.ForceBuild();
        photo.gameObject.SetActive(true);
        
        StoredTextures.Add(photo.gameObject, texture);

        // Kill any mid-animation shenanigans
        DOTween.Kill(photo.transform);
        
        // Grab target positions based on texture sized
        Vector3 startScale = new Vector3(Mathf.Abs(Anchor.localPosition.x * 2) / texture.width, Mathf.Abs(Anchor.localPosition.y * 2) / texture.height, 1.0f);
        // Scales are per axis, so the photo is stretched to fill the box; e.g. Anchor at (-100,
        // 80) on a 1280x720 texture starts at about (0.156, 0.222) and grows to (0.4375, 0.5) for
        // a 560x360 box.
        Vector3 targetScale = new Vector3(w / texture.width, h / texture.height, 1.0f);
        
        photo.transform.position = Vector3.zero;
        photo.transform.localScale = startScale;
        
        // After the 0.5 s delay plus 0.5 s move, OnComplete clears the Animating lock that
        // TakePicture set.
        photo.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f).SetDelay(0.5f).SetEase(Ease.OutCubic).OnComplete(AnimatingComplete);
        photo.transform.DOScale(targetScale, 0.5f).SetDelay(0.5f).SetEase(Ease.OutCubic);
        
        DOTween.Kill(Export);
        Export.localScale = Vector3.zero;
        // The export button starts growing only after 1 s, when the photo tween has finished.
        Export.DOScale(Vector3.one, 0.5f).SetDelay(1.0f).SetEase(Ease.OutBack);
        Export.gameObject.SetActive(true);
    }

    void AnimatingComplete()
    {
        Animating = false;
    }

    void ReportAnalytics()
    {
        // Tags a "Took Picture" event with the first current player as "Pony".
        string who = MainController.instance.CurrentPlayers[0];
        Dictionary<string, string> tags = new Dictionary<string, string>();
        tags.Add("Pony", who);
        Prime31.Localytics.tagEventWithAttributes("Took Picture", tags);
    }

    IEnumerator TakePicture(GameObject obj)
    {
        if (Animating)
        {
            yield break;
        }
        Animating = true;

        // At the cap, loads the "PhotoOverlay" scene and ends without a capture.
        if (CheckFull())
        {
            Animating = false;
            yield break;
        }

        ReportAnalytics();

        // Resets the export button so the new photo can be exported even if the last one was.
        Export.collider.enabled = true;
        Export.Find("Icon").gameObject.SetActive(true);
        Export.Find("Loader").gameObject.SetActive(false);
        FlipBtn.SetActive(false);

        // UI elements are hidden so they aren't captured in the screenshots.
        Export.gameObject.SetActive(false);
        PictureText.gameObject.SetActive(false);
        Preview.SetActive(false);
        obj.SetActive(false);
        PulloutMenu.instance.gameObject.SetActive(false);
        TutorialManager.instance.HideTutorial();

        // Hide the camera
        zapparPhoto.StopCamera();

        // Reset Flash
        DOTween.Kill("CameraFlash");
        // The flash is cleared to zero alpha, and any running flash tween is killed by id, so it
        // doesn't appear in the capture.
        Flash.color = new Color(1, 1, 1, 0.0f);

        // Take the Screenshot
        yield return StartCoroutine(Screenshot("MLP"));

        // LoadPreview reads the Preview.png that Screenshot waited for.
        LoadPreview();
        UpdateText();

        // Show the Flash
        SoundManager.PlaySound("sfx48_camera_shutter");
        // Fades the flash to full alpha in 0.2 s and back with a two-loop yoyo, after a 0.2 s
        // delay; the id lets the next capture kill it.
        DOTween.ToAlpha(() => Flash.color, x => Flash.color = x, 1.0f, 0.2f).SetEase(Ease.InOutQuad).SetLoops(2, LoopType.Yoyo).SetDelay(0.2f).SetId("CameraFlash");
        FlipBtn.SetActive(flipAvailable);
        PictureText.gameObject.SetActive(true);
        Preview.SetActive(true);

        obj.SetActive(true);
        PulloutMenu.instance.gameObject.SetActive(true);
        TutorialManager.instance.ShowTutorial();
        // Re-add the camera
        zapparPhoto.StartCamera();
        TutorialManager.instance.CallTutorial("spike_24");
        // Releases assets left without references, such as textures destroyed by CleanTextures.
        Resources.UnloadUnusedAssets();

        DidVisit = true;
        PulloutMenu.instance.ShowMenu();
    }

    public void UpdateText()
    {
        int count = GetPhotoCount();
        // Shows the count over the cap, e.g. "3/15".
        PictureText.text = count + "/" + MAXPHOTOS;

        tk2dSprite cameraSprite = null;

        // Finds the capture button among the base class's items to swap its sprite.
        foreach(tk2dUIItem item in items)
        {
            if(item.name == "TakePictureButton")
            {
                cameraSprite = item.GetComponent<tk2dSprite>();
                break;
            }
        }

        // At or above the cap, the button shows the alert sprite.
        if(count >= MAXPHOTOS)
        {
            cameraSprite.SetSprite("Camera-Alert");
        }
        else
        {
            cameraSprite.SetSprite("CameraButton");
        }
    }

    bool CheckFull()
    {
        if(GetPhotoCount() >= MAXPHOTOS)
        {
            Application.LoadLevel("PhotoOverlay");
            return true;
        }
        return false;
    }

    // Screenshot at runtime and save to file
    IEnumerator Screenshot(string fileName)
    {
        // Deletes the oldest saved photo when 15 or more exist, before a new one is written.
        CheckPhotos();

        // Create a file name
        string screenshotFilename = fileName + "_" + Path.GetRandomFileName() + ".png";
        // The fileName "MLP" plus "_" makes this file match the "MLP_" test used for counting.
        string path = Application.persistentDataPath + "/" + screenshotFilename;
        lastPath = path;

        // Preview Path
        string screenshotPreviewFileName = "Preview.png";
        string previewPath = Application.persistentDataPath + "/" + "Preview.png";

        Debug.Log("Current Screenshot Path: " + path);
        
        // Removing the old preview and waiting until it is gone keeps the next wait from being
        // satisfied by a stale file.
        if(File.Exists(previewPath))
        {
            File.Delete(previewPath);
        }
        
        while(File.Exists(previewPath))
        {
            yield return null;
        }

        // Capture is asynchronous, so the loop below polls each frame until the file exists in
        // persistentDataPath.
        Application.CaptureScreenshot(screenshotPreviewFileName);

        while(!File.Exists(previewPath))
        {
            yield return null;
        }

        // The second capture is the saved photo; the UI stays hidden until this coroutine ends, so
        // both shots show the same scene.
        Application.CaptureScreenshot(screenshotFilename);

        while(!File.Exists(path))
        {
            yield return null;
        }
    }

    int GetPhotoCount()
    {
        int i = 0;
        string[] files = Directory.GetFiles(Application.persistentDataPath);

        foreach(string s in files)
        {
            // Matches "MLP_" anywhere in the full path.
            if(s.IndexOf("MLP_") != -1)
                i++;
        }
        return i;
    }

    void CheckPhotos()
    {
        int count = 0;
        FileInfo oldest = null;

        string[] files = Directory.GetFiles(Application.persistentDataPath);

        foreach(string s in files)
        {
            if(s.IndexOf("MLP_") != -1)
            {
                FileInfo info = new FileInfo(s);
                if(oldest == null)
                    oldest = info;
                else
                {
                    // Check for older or identical times
                    if(DateTime.Compare(info.CreationTime, oldest.CreationTime) < 0)
                    {
                        // The strict comparison keeps the first file seen when creation times are
                        // equal.
                        oldest = info;
                    }
                }
                count++;
                // Integer division floors to whole megabytes before formatting, so a 1.5 MB file
                // logs "1.00".
                Debug.Log(s + " || " + string.Format("{0:0.00}", info.Length / 1024 / 1024));
            }
        }

        // Removes at most one file per call.
        if(oldest != null && count >= 15)
        {
            Debug.Log("Deleted Old Photo: " + oldest.FullName);
            File.Delete(oldest.FullName);
        }
    }
}
