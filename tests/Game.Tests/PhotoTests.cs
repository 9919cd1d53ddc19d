/*
 * Drives the photo features through a GameRun and checks the files, counters and open scenes that
 * result. Party and Photobook both reach Home, then call Photos before the photo scene or
 * photobook loads, so that scene starts with the folder already filled. Files named MLP_ directly
 * in run.DataPath count as kept photos, and a file of the same name under Gallery/MLP counts as
 * exported. The counters read "n/15", and a folder of 15 photos opens the album instead of taking
 * a picture.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Party photos (camera, preview, flip, export), the photobook from Home and the full album that a full folder opens.</summary>
public class PhotoTests
{
    /// <summary>A party set up as the scan screen leaves it (the host and three guests), then its photo scene, as the
    /// pull-out menu loads it; the folder holds the given number of photos already.</summary>
    static GameRun Party(string host, int season, string scene, int photos = 0)
    {
        GameRun run = new GameRun();
        run.ToHome();
        // Ends the tutorial running at Home before the party scene is asked for.
        TutorialManager.instance.StopTutorial();
        // Written before the scene loads, so the photo scene sees the count when it starts; with
        // 15 the camera button already shows its alert sprite.
        Photos(photos);
        MainController main = MainController.instance;
        main.scanMode = MainController.ScanMode.Host;
        main.CalendarSeason = season;
        main.CurrentPlayers = new List<string> { host, "Fluttershy", "Rarity", "Trixie" };
        main.FadeOutToSceneParty(scene);
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains(scene), 10f), scene + " loads");
        // Gives the opened scene two seconds before the first tap.
        run.Do("wait 2");
        return run;
    }

    /// <summary>A returning player (mail tutorial and welcome had) with photos kept, in the photobook from Home.</summary>
    static GameRun Photobook(int photos)
    {
        GameRun run = new GameRun();
        // The save flags are set once Title has loaded and before ToHome, so Home starts with them
        // in place.
        Assert.True(run.RunUntil(() => Application.loadedLevelName == "Title"));
        SaveManager.SetTutorialSeen("spike_01");
        SaveManager.SetRevisitMessage(true);
        run.ToHome();
        Photos(photos);
        run.Do("wait 2", "tap PhotosButton");
        Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Photo"), 10f), "the photobook loads");
        run.Do("wait 2");
        return run;
    }

    /// <summary>Photos taken earlier, as the camera names them.</summary>
    static void Photos(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Names follow MLP_<index>.png, so Kept's MLP_* pattern finds them; a count of 9 gives
            // MLP_0 to MLP_8.
            Application.CaptureScreenshot("MLP_" + i + ".png");
        }
    }

    static string[] Kept(GameRun run)
    {
        // GetFiles without a search option looks only at the top folder, so copies under
        // Gallery/MLP are never counted as kept.
        return Directory.GetFiles(run.DataPath, "MLP_*");
    }

    static bool InGallery(GameRun run, string photo)
    {
        return File.Exists(Path.Combine(run.DataPath, "Gallery", "MLP", Path.GetFileName(photo)));
    }

    /// <summary>Which page's dot is filled, or -1.</summary>
    static int FilledDot(Transform[] dots)
    {
        // A filled dot is told apart only by its x scale being above 0.5; FindIndex gives the
        // first such dot, or -1 if none is filled.
        return System.Array.FindIndex(dots, d => d.localScale.x > 0.5f);
    }

    static int PhotosShown(string container)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so hidden frames
        // are not counted; only children named Photo are.
        return GameObject.Find(container).GetComponentsInChildren<tk2dSpriteFromTexture>().Count(p => p.name == "Photo");
    }

    [Fact]
    public void PartyPhotoIsSavedAndPreviewedTheCameraFlipsAndTheSaveButtonPutsItInTheGallery()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Photo"))
        {
            PhotoUIManager ui = PhotoUIManager.instance;
            run.Do("tap TakePictureButton", "wait 2");
            Assert.Contains("analytics: Took Picture {Pony=AppleJack}", run.Output);
            // Exactly one MLP_ file must exist; its path is kept to check the export later.
            string photo = Assert.Single(Kept(run));
            Assert.True(File.Exists(Path.Combine(run.DataPath, "Preview.png")));
            Assert.True(ui.Preview.activeSelf);
            Assert.Equal(Screen.width, ui.Preview.transform.Find("Photo").GetComponent<tk2dSpriteFromTexture>().texture.width);
            Assert.Equal("1/15", ui.PictureText.text);

            run.Do("tap FlipButton", "wait 1");
            // Each flip toggles the device camera, 0 to 1 and back to 0.
            Assert.Equal(1, ui.zapparPhoto.deviceCamera);
            Assert.Contains("StartCamera(android) = 1", run.Output);
            run.Do("tap FlipButton", "wait 1");
            Assert.Equal(0, ui.zapparPhoto.deviceCamera);

            run.Do("tap ExportButton", "wait 1");
            Assert.True(InGallery(run, photo));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PhotobookShowsFourAPageFlipsWithDotsOpensExportsAndDeletesThenGoesHome()
    {
        using (GameRun run = Photobook(9))
        {
            PhotobookUIManager ui = Object.FindObjectOfType<PhotobookUIManager>();
            // Nine photos at four a page make three pages (4, 4, 1), hence three dots.
            Assert.Equal("9/15", ui.PictureText.text);
            Assert.Equal(4, PhotosShown("PageContainer"));
            Assert.Equal(3, ui.DotFills.Length);
            Assert.Equal(0, FilledDot(ui.DotFills));
            run.Do("tap RightTabButton", "wait 2");
            Assert.Equal(1, FilledDot(ui.DotFills));
            // Back past the first page is the last, which holds the ninth photo alone.
            run.Do("tap LeftTabButton", "wait 2", "tap LeftTabButton", "wait 2");
            // From page 1, the first left tap reaches page 0 and the second wraps to page 2, the
            // one holding the ninth photo.
            Assert.Equal(2, FilledDot(ui.DotFills));
            Assert.Equal(1, PhotosShown("PageContainer"));

            run.Do("tap PageLeft/Frame1/Photo", "wait 1", "tap FullFrame/ExportButton", "wait 1");
            string[] before = Kept(run);
            // Only the photo opened in the full frame has a gallery copy.
            Assert.Single(before, p => InGallery(run, p));
            run.Do("tap FullFrame/TrashButton", "wait 2");
            Assert.Equal(8, Kept(run).Length);
            // The trashed photo was the exported one, so none of the eight left has a gallery
            // copy.
            Assert.DoesNotContain(Kept(run), p => InGallery(run, p));
            // The book is rebuilt: two pages, the last one now showing its four photos.
            Assert.Null(GameObject.Find("FullFrame"));
            Assert.Equal("8/15", ui.PictureText.text);
            // Eight photos fill exactly two pages; the view stays on the last page, now index 1.
            Assert.Equal(2, ui.DotFills.Length);
            Assert.Equal(1, FilledDot(ui.DotFills));
            Assert.Equal(4, PhotosShown("PageContainer"));

            run.Do("tap HomeButton");
            Assert.True(run.RunUntil(() => EngineHost.OpenScenes.Contains("Home"), 10f));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void PhotobookOfOnePageKeepsItsTabsOffAlsoWhenADeleteLeavesOnePage()
    {
        using (GameRun run = Photobook(5))
        {
            PhotobookUIManager ui = Object.FindObjectOfType<PhotobookUIManager>();
            run.Do("tap PageLeft/Frame2/Photo", "wait 1", "tap FullFrame/TrashButton", "wait 2");
            // Five photos less one leave four, a single page.
            Assert.Equal(4, PhotosShown("PageContainer"));
            Assert.False(ui.RightTab.collider.enabled);
            Assert.False(ui.LeftTab.collider.enabled);
            GameObject page = GameObject.Find("PageContainer/PageRight");
            run.Do("tap RightTabButton", "wait 2");
            // The right tab does nothing here, so the same PageRight object is still in place.
            Assert.Same(page, GameObject.Find("PageContainer/PageRight"));
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void FullFolderOpensTheAlbumToBrowseTrashAndExportAndClosingReturnsToThePartysCamera()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Photo", photos: 15))
        {
            Assert.Equal("Camera-Alert", GameObject.Find("TakePictureButton").GetComponent<tk2dSprite>().CurrentSprite.name);
            run.Do("tap TakePictureButton", "wait 2");
            // With the folder full, the tap opens the PhotoOverlay album instead of taking a
            // picture, so the count stays at 15 and no Took Picture event is logged.
            Assert.Contains("PhotoOverlay", EngineHost.OpenScenes);
            Assert.Equal(15, Kept(run).Length);
            Assert.DoesNotContain("Took Picture", run.Output);
            PhotobookOverlay album = Object.FindObjectOfType<PhotobookOverlay>();
            // Fifteen photos at four a page make pages of 4, 4, 4 and 3.
            Assert.Equal(4, album.DotFills.Length);

            // Back past the first page is the last, with three photos; its fourth frame is hidden.
            run.Do("tap LeftTabButton", "wait 1");
            Assert.Equal(3, FilledDot(album.DotFills));
            Assert.Equal(3, PhotosShown("PictureContainer"));
            Assert.False(GameObject.Find("Frame4/TrashButton").GetComponent<tk2dUIItem>().collider.enabled);
            // Trashing Frame1 takes the folder to 14; exporting Frame2 gives one gallery copy.
            run.Do("tap Frame1/TrashButton", "wait 1", "tap Frame2/ExportButton", "wait 1");
            Assert.Equal(14, Kept(run).Length);
            Assert.Single(Kept(run), p => InGallery(run, p));
            Assert.Equal("14/15", album.PictureText.text);
            // The trashed photo's frame stays empty when the page comes round again.
            run.Do("tap RightTabButton", "wait 1", "tap LeftTabButton", "wait 1");
            Assert.Equal(2, PhotosShown("PictureContainer"));

            run.Do("tap CloseButton", "wait 2");
            // Closing unloads the overlay and leaves only the party's photo scene, whose counter
            // has followed the trash.
            Assert.Equal(new[] { "AppleJack-Photo" }, EngineHost.OpenScenes);
            Assert.Equal("14/15", PhotoUIManager.instance.PictureText.text);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Theory]
    [InlineData("PrincessCelestia", "PrincessCelestia-Photo")]
    [InlineData("Trixie", "Generic-Photo_Season2")]
    public void AlbumClosesToTheHostsOwnPhotoSceneInSeasonTwo(string host, string scene)
    {
        using (GameRun run = Party(host, 2, scene, photos: 15))
        {
            run.Do("tap TakePictureButton", "wait 2", "tap CloseButton", "wait 2");
            // In season two the album closes to the scene passed in for that host, the same one it
            // was opened from.
            Assert.Equal(new[] { scene }, EngineHost.OpenScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }

    [Fact]
    public void CameraTutorialShowsOnceThenTheHostGreetsInstead()
    {
        using (GameRun run = Party("AppleJack", 1, "AppleJack-Photo"))
        {
            Assert.Contains("Calling Tutorial: spike_20", run.Output);
            MainController.instance.FadeOutToSceneParty("AppleJack-Photo");
            run.Do("wait 4");
            // The second visit to the same photo scene does not call the camera tutorial again;
            // the host's line plays instead.
            Assert.Equal(1, run.Output.Split('\n').Count(l => l.Trim() == "Calling Tutorial: spike_20"));
            Assert.Contains("VoiceOver/AppleJack/applejack_27", run.Output);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
