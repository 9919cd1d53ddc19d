/*
 * Runs a four-player pick-a-book minigame: each player owns a key marked with a pony, and a key
 * that lands in a keyhole opens that book, which is collected only when the book's pony matches
 * the key's. Start hides the shelf slots, parks the keys offscreen and gives the books random
 * covers; StartGame then assigns ponies and slides the keys in. Human keys are dragged each frame
 * by DragItems and snapped to a nearby free keyhole, while AI keys are sent by ActionGameAI
 * through GoToBook. Both paths meet in OpenBook and OpeningBook, and GatherBook ends the game when
 * a player reaches five books.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DG.Tweening;

public class TwilightSparkle_GameUIManager : GameUIManager
{
    /// <summary>
    /// Prefab spawned briefly over a key as it enters a keyhole; each copy is destroyed when its
    /// spin finishes.
    /// </summary>
    public GameObject KeyGlow;

    /// <summary>
    /// Prefab parented to an opened book and named "Mark", so ClosingBook can find and destroy it.
    /// </summary>
    public GameObject Mark;

    public Transform Books;
    public Transform[] Keys;
    public Transform[] Shelves;

    /// <summary>
    /// Local offset for each pony's cutie-mark icon on a key; a pony missing here makes
    /// GenerateMark throw KeyNotFoundException.
    /// </summary>
    Dictionary<string, Vector2> MarkPositions = new Dictionary<string, Vector2>();

    List<tk2dUIItem> ClickedItems = new List<tk2dUIItem>();

    /// <summary>
    /// Books gathered per player slot, indexed the same way as PonySlots, Keys and Shelves.
    /// </summary>
    int[] PlayerItems = new int[1 + 1 + 1 + 1];

    /// <summary>
    /// Colour suffix of each gathered book, in gathering order, so the end tally can draw the same
    /// colours on its stacks.
    /// </summary>
    List<string>[] RememberBooks = new List<string>[1 + 1 + 1 + 1];

    /// <summary>
    /// World-space 2D distance within which a dragged key links to a keyhole.
    /// </summary>
    float SnapDistance = 200;

    /// <summary>
    /// Set once any player reaches five books, so books opened afterwards close instead of scoring.
    /// </summary>
    bool gameEnded;

    protected override void Start()
    {
        MarkPositions = new Dictionary<string, Vector2>();
        MarkPositions.Add("AppleJack", new Vector2(4, 2));
        MarkPositions.Add("RainbowDash", new Vector2(0, 0));
        MarkPositions.Add("TwilightSparkle", new Vector2(0, 0));
        MarkPositions.Add("PinkiePie", new Vector2(0, 0));
        MarkPositions.Add("Fluttershy", new Vector2(-3, 4));
        MarkPositions.Add("Rarity", new Vector2(3, 2));
        MarkPositions.Add("Blossomforth", new Vector2(0, 0));
        MarkPositions.Add("Buttonbelle", new Vector2(5, 3));
        MarkPositions.Add("CocoPommel", new Vector2(0, 0));
        MarkPositions.Add("LilyBlossom", new Vector2(-3, 3));
        MarkPositions.Add("PrincessCadence", new Vector2(0, 0));
        MarkPositions.Add("PrincessCelestia", new Vector2(0, 0));
        MarkPositions.Add("Trixie", new Vector2(0, 0));
        MarkPositions.Add("NurseRedheart", new Vector2(0, 0));
        MarkPositions.Add("StarlightGlimmer", new Vector2(0, 0));
        MarkPositions.Add("PurseyPink", new Vector2(2, 2));
        MarkPositions.Add("FlowerWishes", new Vector2(0, 0));
        MarkPositions.Add("AmberWaves", new Vector2(3, 2));
        MarkPositions.Add("Cheerilee", new Vector2(0, 0));
        MarkPositions.Add("CherryBerry", new Vector2(0, 0));
        MarkPositions.Add("Coloratura", new Vector2(0, 0));
        MarkPositions.Add("JewelJoy", new Vector2(3, 2));
        MarkPositions.Add("PhotoFinish", new Vector2(0, 0));
        MarkPositions.Add("Pretzel", new Vector2(0, 0));
        MarkPositions.Add("PrincessFlurryHeart", new Vector2(0, 0));
        MarkPositions.Add("PrincessLuna", new Vector2(0, 0));
        MarkPositions.Add("RoyalRibbon", new Vector2(0, 0));
        MarkPositions.Add("SapphireShores", new Vector2(0, 4));
        MarkPositions.Add("SeaSwirl", new Vector2(0, 0));
        MarkPositions.Add("WildFlower", new Vector2(3, 2));

        // The setup must run before base.Start; the pony-dependent assignment waits for StartGame.
        SetupShelves();
        SetupKeys();
        SetupBooks();

        AIActionSpeedMin = 3;
        AIActionSpeedMax = 6;
        base.Start();
    }

    /// <summary>
    /// Puts the pony's cutie mark and character colour on a key, then shifts the icon by its
    /// MarkPositions offset at z -1 so it sits in front of the background.
    /// </summary>
    void GenerateMark(Transform Key, string pony)
    {
        tk2dSpriteFromTexture icon = Key.Find("BG").Find("Icon").GetComponent<tk2dSpriteFromTexture>();
        tk2dSprite bg = Key.Find("BG").GetComponent<tk2dSprite>();

        icon.texture = Resources.Load ("Images/Ponies/" + pony + "/CutieMark-Thumb") as Texture;
        icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        icon.spriteCollectionSize.pixelsPerMeter = 1;
        icon.ForceBuild();
        bg.color = SaveManager.CharacterColors[pony];

        Vector2 newPos = MarkPositions[pony];
        icon.transform.localPosition = new Vector3(newPos.x, newPos.y, -1);
    }

    /// <summary>
    /// Hides all five shelf slots; GatherBook reveals them one by one as books are collected.
    /// </summary>
    void SetupShelves()
    {
        foreach(Transform shelf in Shelves)
        {
            shelf.Find("Book1").gameObject.SetActive(false);
            shelf.Find("Book2").gameObject.SetActive(false);
            shelf.Find("Book3").gameObject.SetActive(false);
            shelf.Find("Book4").gameObject.SetActive(false);
            shelf.Find("Book5").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records each key's resting position, then parks the key 500 units along its own negative up
    /// axis so AssignKeys can slide it back in.
    /// </summary>
    void SetupKeys()
    {
        for(int i = 0; i < Keys.Length; i++)
        {
            Twilight_Key keyCMP = Keys[i].GetComponent<Twilight_Key>();

            keyCMP.HomePos = Keys[i].position;

            Keys[i].position += Keys[i].transform.up * -500;
        }
    }

    /// <summary>
    /// Key i belongs to slot i. Only human keys get drag handlers, and only once their slide-in
    /// tween ends, so they can't be grabbed mid-flight.
    /// </summary>
    void AssignKeys()
    {
        for(int i = 0; i < Keys.Length; i++)
        {
            GenerateMark(Keys[i], PonySlots[i]);
            tk2dUIItem item = Keys[i].GetComponent<tk2dUIItem>();
            Twilight_Key keyCMP = Keys[i].GetComponent<Twilight_Key>();
            keyCMP.AssociatedPony = PonySlots[i];

            if(AISlots[i].Enabled)
            {
                Keys[i].DOMove(keyCMP.HomePos, 1).SetEase(Ease.OutCubic);
            }
            else
            {
                Keys[i].DOMove(keyCMP.HomePos, 1).SetEase(Ease.OutCubic).OnComplete(() => EnableBtn(item));
            }
        }
    }

    /// <summary>
    /// Cycles the five cover sprites from a random start; e.g. a start index of 3 gives Book4-1,
    /// Book5-1, Book1-1, Book2-1 and so on.
    /// </summary>
    void SetupBooks()
    {
        for(int i = 0; i < RememberBooks.Length; i++)
        {
            RememberBooks[i] = new List<string>();
        }
        int[] books = {1, 2, 3, 4, 5};
        int bookCounter = Random.Range(0, books.Length);
        foreach(Transform book in Books)
        {
            book.GetComponent<tk2dSprite>().SetSprite("Book" + books[bookCounter] + "-1");
            bookCounter++;
            if(bookCounter >= books.Length)
            {
                bookCounter = 0;
            }
        }
    }

    /// <summary>
    /// Deals ponies to books in groups of PonySlots.Length, each group starting at a fresh random
    /// slot. With four slots and a start of 2, the first four books get slots 2, 3, 0, 1, so every
    /// full group holds each pony once.
    /// </summary>
    void AssignBooks()
    {
        int iterate = 0;
        int bookCounter = Random.Range(0, PonySlots.Length);
        foreach(Transform book in Books) 
        {
            book.GetComponent<Twilight_Book>().AssociatedPony = PonySlots[bookCounter];
            bookCounter++;
            if(bookCounter >= PonySlots.Length)
            {
                bookCounter = 0;
            }
            iterate++;
            if(iterate >= PonySlots.Length)
            {
                iterate = 0;
                bookCounter = Random.Range(0, PonySlots.Length);
            }
        }
    }

    /// <summary>
    /// Detaching the handlers makes the key ignore touches while it tweens; EnableBtn attaches them
    /// again when it comes to rest.
    /// </summary>
    void DisableBtn(tk2dUIItem item)
    {
        item.OnDownUIItem -= HandleItemDown;
        item.OnReleaseUIItem -= HandleItemUp;
    }

    void EnableBtn(tk2dUIItem item)
    {
        item.OnDownUIItem += HandleItemDown;
        item.OnReleaseUIItem += HandleItemUp;
    }

    protected override void StartGame()
    {
        // Books and keys are only assigned here, after the game starts; the keys begin moving once
        // AssignKeys runs.
        AssignBooks();
        AssignKeys();

        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic()));

        RemoveTimers();

        base.StartGame();
    }

    protected override void EndGame()
    {
        // Ignores calls made before the game has started.
        if(!gameStarted) return;

        base.EndGame();

        SoundManager.Instance.StartCoroutine(SoundManager.Instance.xFadeMusic(MainController.instance.GetCurrentSceneMusic("GameEnding")));

        // The winner is the first slot with the strictly highest count, so a tie goes to the lower
        // slot and all zeros give slot 0.
        int Winner = 0;
        int Highest = 0;
        for(int i = 0; i < PlayerItems.Length; i++)
        {
            if(PlayerItems[i] > Highest)
            {
                Highest = PlayerItems[i];
                Winner = i;
            }
        }

        Ending.Find("Tally").localPosition = TallyPosition;
        Ending.Find("Tally").DOLocalMoveX(0, 1).SetEase(Ease.OutQuad).OnComplete(PlaceEndIcons);

        // Offset accumulates as the slots are drawn, so each bar's books fall after the previous
        // bar's.
        float IconAnimDelay = 0.5f;
        float Offset = 0.5f;
        float TimeToStart = 1;
        for(int i = 0; i < PlayerItems.Length; i++)
        {
            tk2dSpriteFromTexture icon = Ending.Find("Tally").Find("Tally" + i).Find("Icon").GetComponent<tk2dSpriteFromTexture>();
            icon.texture = Resources.Load ("Images/Ponies/" + PonySlots[i] + "/Thumbnail") as Texture;
            icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
            icon.spriteCollectionSize.pixelsPerMeter = 1;
            icon.ForceBuild();
            AnimateEndIcon(i, IconAnimDelay, TimeToStart + Offset);
            tk2dTextMesh txt = Ending.Find("Tally").Find("Tally" + i).Find("Text").GetComponent<tk2dTextMesh>();
            Transform Bar = Ending.Find("Tally").Find("Tally" + i).Find("Bar");

            if(PlayerItems[i] > 0)
            {
                txt.text = "+0";
                for(int j = 1; j <= 5; j++)
                {
                    Transform book = Bar.Find("Book" + j);
                    if(j <= PlayerItems[i])
                    {
                        Vector3 OriginalBookPos = book.localPosition;
                        book.localPosition += Vector3.up * 1536;
                        int amount = j;
                        // Each book drops from 1536 units above. With Offset 0.5, the first bar's
                        // books land after delays of 2.25 s, 2.5 s and so on, and each landing
                        // calls UpdateText with five times that book's index.
                        book.DOLocalMove(OriginalBookPos, 1).SetEase(Ease.OutBounce, 0.05f).SetDelay(((float)j * 0.25f) + (TimeToStart + Offset + IconAnimDelay)).OnComplete(() => UpdateText(txt, amount * 5));
                        book.GetComponent<tk2dSprite>().SetSprite("StackBook" + RememberBooks[i][j - 1]);
                        book.gameObject.SetActive(true);
                    }
                    else
                    {
                        book.gameObject.SetActive(false);
                    }
                }
                // A bar with books pushes later bars back by 2 seconds; an empty bar pushes them
                // back only by IconAnimDelay.
                Offset += 1.5f;
                Offset += IconAnimDelay;
            }
            else
            {
                foreach(Transform book in Bar)
                {
                    book.gameObject.SetActive(false);
                }
                txt.text = "+0";
                Offset += IconAnimDelay;
                continue;
            }
        }

        //Fade
        tk2dSlicedSprite fade = Ending.Find("Fade").GetComponent<tk2dSlicedSprite>();
        fade.color = new Color(0,0,0,0);
        DOTween.ToAlpha(()=> fade.color, x=> fade.color = x, 0.75f, 0.5f).SetEase(Ease.OutQuad);

        Ending.gameObject.SetActive(true);

        // The tween of a float from 0 to 0 serves only as a timer: GoToEnding runs Offset + 3
        // seconds after the tally starts.
        float TweenFloat = 0;
        DOTween.To(() => TweenFloat, x => TweenFloat = x, 0, Offset + 3).OnComplete(()=> GoToEnding(Winner));
    }

    /// <summary>
    /// DragOffset keeps the grab point under the finger, and HomePos works out to the key's current
    /// position, so a key dropped away from any keyhole returns to where it was picked up.
    /// </summary>
    void HandleItemDown(tk2dUIItem clickedItem)
    {
        Vector3 cursorPos = cam.ScreenToWorldPoint(clickedItem.Touch.position);
        PickupItem item = clickedItem.GetComponent<PickupItem>();
        item.DragOffset = cursorPos - clickedItem.transform.position;
        item.HomePos = cursorPos - item.DragOffset;

        ClickedItems.Add(clickedItem);
    }

    void HandleItemUp(tk2dUIItem clickedItem)
    {
        // Releases with no matching press, such as one left over from before a disable, are
        // ignored.
        if(!ClickedItems.Contains(clickedItem)) 
        {
            return;
        }

        ClickedItems.Remove(clickedItem);
        // Disabled straight away so the key can't be grabbed again while it flies to a keyhole or
        // back home.
        DisableBtn(clickedItem);

        Twilight_Key keyCMP = clickedItem.GetComponent<Twilight_Key>();
        // Linked is kept up to date by DragItems while the key is dragged.
        if(keyCMP.Linked != null)
        {
            Transform key = keyCMP.transform;
            Transform book = keyCMP.Linked;
            // Marking the book busy keeps DragItems and GoToBook from linking another key to it
            // while it opens.
            book.GetComponent<Twilight_Book>().Animating = true;
            Transform keyhole = keyCMP.Linked.Find("Keyhole");
            Vector3 keyholePos = keyhole.transform.position;
            Vector3 Target = new Vector3(keyholePos.x, keyhole.transform.position.y, clickedItem.transform.position.z);
            clickedItem.transform.DOMove(Target, 0.25f).SetEase(Ease.OutCubic);
            // The key first slides onto the keyhole for 0.25 s. After a 0.25 s delay it shrinks to
            // nothing, starting the glow as it begins and opening the book when it ends.
            clickedItem.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCubic).OnComplete(()=> OpenBook(key, book)).OnStart(()=> GlowKeyhole(key)).SetDelay(0.25f);
            
            return;
        }

        PickupItem pickup = clickedItem.GetComponent<PickupItem>();
        clickedItem.transform.DOMove(pickup.HomePos, 0.5f).SetEase(Ease.OutCubic).OnComplete(()=> EnableBtn(clickedItem));
    }

    /// <summary>
    /// The glow sits 5 units nearer the camera than the key. It grows and shrinks back over 0.5 s,
    /// matching the half-turn spin whose end destroys it.
    /// </summary>
    void GlowKeyhole(Transform t)
    {
        GameObject newGlow = (GameObject)Instantiate(KeyGlow);
        newGlow.name = "Glow";
        newGlow.transform.position = t.position - Vector3.forward * 5;
        newGlow.transform.localScale = Vector3.zero;
        newGlow.transform.DOScale(Vector3.one * 0.45f, 0.25f).SetEase(Ease.InOutCubic).SetLoops(2, LoopType.Yoyo);
        newGlow.transform.DOLocalRotate(new Vector3(0,0,180), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).OnComplete(()=> DestroyObject(newGlow));
    }

    void DestroyObject(GameObject obj)
    {
        Destroy(obj);
    }

    /// <summary>
    /// Restores the key to full size at its offscreen start and slides it home, re-enabling touch
    /// for human players. The book animation runs alongside.
    /// </summary>
    void OpenBook(Transform key, Transform book)
    {
        Twilight_Key keyCMP = key.GetComponent<Twilight_Key>();
        keyCMP.Linked = null;
        key.position = keyCMP.HomePos + key.transform.up * -500;
        tk2dUIItem item = key.GetComponent<tk2dUIItem>();
        key.transform.localScale = Vector3.one;
        if(AISlots[keyCMP.Slot].Enabled)
        {
            key.transform.DOMove(keyCMP.HomePos, 0.5f).SetEase(Ease.OutCubic);
        }
        else
        {
            key.transform.DOMove(keyCMP.HomePos, 0.5f).SetEase(Ease.OutCubic).OnComplete(()=> EnableBtn(item));
        }
        StartCoroutine(OpeningBook(key, book));
    }

    /// <summary>
    /// Book sprites are named "&lt;cover&gt;-&lt;frame&gt;", and this steps frames 1 to 3 at 0.1 s
    /// each while switching the masks.
    /// </summary>
    IEnumerator OpeningBook(Transform key, Transform book)
    {
        SoundManager.PlaySound("sfx_games_twilight_01", HostPony, true, true, 0, 1, 1, true);
        
        GameObject newMark = (GameObject)Instantiate(Mark);
        newMark.name = "Mark";
        newMark.transform.parent = book;
        newMark.transform.localPosition = new Vector3(0, 0, -1);
        newMark.transform.localRotation = Quaternion.Euler(0, 0, 0);
        newMark.transform.localScale = Vector3.one * 1;
        tk2dSpriteFromTexture icon = newMark.GetComponent<tk2dSpriteFromTexture>();

        icon.texture = Resources.Load ("Images/Ponies/" + book.GetComponent<Twilight_Book>().AssociatedPony + "/CutieMark-Thumb") as Texture;
        icon.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        icon.spriteCollectionSize.pixelsPerMeter = 1;
        icon.ForceBuild();

        string bookName = book.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.Split(new char[]{'-'})[0];
        book.transform.Find("Mask1").gameObject.SetActive(true);
        book.transform.Find("Mask2").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        book.GetComponent<tk2dSprite>().SetSprite(bookName + "-2");
        book.transform.Find("Mask1").gameObject.SetActive(false);
        book.transform.Find("Mask2").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        book.GetComponent<tk2dSprite>().SetSprite(bookName + "-3");
        book.transform.Find("Mask1").gameObject.SetActive(false);
        book.transform.Find("Mask2").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);

        // A match scores only while no one has yet reached five books; every other case closes the
        // book again.
        if(key.GetComponent<Twilight_Key>().AssociatedPony == book.GetComponent<Twilight_Book>().AssociatedPony && !gameEnded)
        {
            GatherBook(key.GetComponent<Twilight_Key>().Slot, book);
        }
        else
        {
            StartCoroutine(ClosingBook(book));
        }
    }

    void GatherBook(int slot, Transform book)
    {
        SpeechBubbleUIManager.instance.PlayVO(slot, "19");

        SoundManager.PlaySound("sfx_games_twilight_02", HostPony, true, true, 0, Random.Range(0.9f, 1.1f), 1, true);
        // The count goes up before the shelf lookup, so the first gathered book fills "Book1".
        PlayerItems[slot]++;

        book.gameObject.SetActive(false);
        Transform newBook = Shelves[slot].transform.Find("Book" + PlayerItems[slot]);
        // Takes the cover from after the '-' in the shelf slot's current sprite name, so that name
        // must contain '-'.
        string bookCover = newBook.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.Split(new char[]{'-'})[1];
        string bookPages = book.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.Split(new char[]{'-'})[0];
        // Splitting "Book3" at 'k' gives "Boo" and "3", so the colour is the number from
        // SetupBooks.
        string bookColor = bookPages.Split(new char[]{'k'})[1];
        newBook.GetComponent<tk2dSprite>().SetSprite("ShelfBook" + bookColor + "-" + bookCover);

        RememberBooks[slot].Add(bookColor);

        Vector3 start = newBook.position;
        // The shelf book jumps to the opened book's spot and flies back to its shelf slot along a
        // curve through a point 100 units off the midpoint.
        newBook.position = new Vector3(book.position.x, book.position.y, newBook.position.z);
        Vector2 direction = ((Vector2) newBook.position - (Vector2) start).normalized;
        var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
        Vector3 middle = Vector3.Lerp(newBook.position, start, 0.5f);
        Vector3[] path = { middle + Quaternion.Euler(0, 0, angle) * (Vector3)direction * 100, start};
        newBook.DOPath(path, 1, PathType.CatmullRom, PathMode.Ignore).SetEase(Ease.OutCubic);
        newBook.gameObject.SetActive(true);

        // The first player to five sets gameEnded, spins their shelf glow indefinitely and ends
        // the game after the closing sound.
        if(PlayerItems[slot] >= 5)
        {
            gameEnded = true;
            Shelves[slot].transform.Find("Glow").gameObject.SetActive(true);
            Shelves[slot].transform.Find("Glow").DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
            StartCoroutine(EndTheGame());
        }
    }

    IEnumerator EndTheGame()
    {
        SoundManager.PlaySound("sfx_games_twilight_04", HostPony, true, true, 0, 1, 1, true);
        yield return new WaitForSeconds(3);
        EndGame();
    }

    /// <summary>
    /// Plays the opening frames in reverse, removes the "Mark" child and clears Animating so the
    /// book can be opened again.
    /// </summary>
    IEnumerator ClosingBook(Transform book)
    {
        SoundManager.PlaySound("sfx_games_twilight_03", HostPony, true, true, 0, Random.Range(0.9f, 1.1f), 0.5f, true);
        string bookName = book.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name.Split(new char[]{'-'})[0];
        book.transform.Find("Mask1").gameObject.SetActive(false);
        book.transform.Find("Mask2").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);

        book.GetComponent<tk2dSprite>().SetSprite(bookName + "-2");
        book.transform.Find("Mask1").gameObject.SetActive(false);
        book.transform.Find("Mask2").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);

        book.GetComponent<tk2dSprite>().SetSprite(bookName + "-1");
        book.transform.Find("Mask1").gameObject.SetActive(true);
        book.transform.Find("Mask2").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.1f);


        Destroy(book.transform.Find("Mark").gameObject);
        book.transform.Find("Mask1").gameObject.SetActive(false);
        book.transform.Find("Mask2").gameObject.SetActive(false);

        book.GetComponent<Twilight_Book>().Animating = false;
    }

    void DragItems()
    {
        // Each held key follows its touch, keeping its own z. A destroyed item is removed and the
        // loop stops for this frame.
        foreach(tk2dUIItem item in ClickedItems)
        {
            if(item == null)
            {
                ClickedItems.Remove(item);
                break;
            }
            PickupItem pickUpCMP = item.GetComponent<PickupItem>();
            Vector3 newPos = cam.ScreenToWorldPoint(item.Touch.position) - pickUpCMP.DragOffset;
            newPos.z = item.transform.position.z;
            item.transform.position = newPos;
            bool HasLink = false;
            Twilight_Key keyCMP = item.GetComponent<Twilight_Key>();
            foreach(Transform book in Books)
            {
                if (!book.gameObject.activeSelf)
                    continue;

                Transform keyhole = book.Find("Keyhole");
                // Only x and y are compared, so the depth difference between key and keyhole
                // doesn't matter.
                float dist = Vector2.Distance(newPos, keyhole.transform.position);
                Twilight_Book booksCMP = book.GetComponent<Twilight_Book>();
                if(dist < SnapDistance && !booksCMP.Animating)
                {
                    // A key keeps a book it already holds even though CheckLinks now sees that
                    // link; otherwise the book must be unclaimed.
                    if(CheckLinks(booksCMP.transform) || keyCMP.Linked == book)
                    {
                        keyCMP.Linked = book;
                        HasLink = true;
                        break;
                    }
                }
            }
            // Moving away from every keyhole drops the link, so releasing the key sends it home.
            if(!HasLink)
            {
                keyCMP.Linked = null;
            }
        }
    }

    /// <summary>
    /// Returns true only when no key is linked to the book.
    /// </summary>
    bool CheckLinks(Transform book)
    {
        foreach(Transform item in Keys)
        {
            if(item.GetComponent<Twilight_Key>().Linked == book)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks random books until one is unclaimed, not animating and active, so the loop only ends
    /// once such a book exists.
    /// </summary>
    void GoToBook(int slot)
    {
        Twilight_Key key = Keys[slot].GetComponent<Twilight_Key>();

        //Pick a book
        Transform book = Books.GetChild(Random.Range(0, Books.childCount));
        Twilight_Book bookCMP = book.GetComponent<Twilight_Book>();

        while(!CheckLinks(book) || bookCMP.Animating || !bookCMP.gameObject.activeSelf)
        {
            book = Books.GetChild(Random.Range(0, Books.childCount));
            bookCMP = book.GetComponent<Twilight_Book>();
        }
        // Claiming the book before the one-second move keeps humans and other AIs off it while the
        // key travels.
        bookCMP.Animating = true;
        Transform keyhole = book.Find("Keyhole");
        key.Linked = book;

        key.transform.DOMove(new Vector3(keyhole.position.x, keyhole.position.y, key.transform.position.z), 1).SetEase(Ease.OutCubic).OnComplete(()=> OpenBookAI(key.transform, book));
    }

    /// <summary>
    /// Does the same shrink and glow as a human release, but with no delay, since the key is
    /// already on the keyhole.
    /// </summary>
    void OpenBookAI(Transform key, Transform book)
    {
        key.DOScale(Vector3.zero, 0.25f).SetEase(Ease.OutCubic).OnComplete(()=> OpenBook(key, book)).OnStart(()=> GlowKeyhole(key));
    }

    protected override void ActionGameAI(int slot, GameAIData data)
    {
        tk2dUIItem item = Keys[slot].GetComponent<tk2dUIItem>();
        // The AI only moves a key that no one is holding.
        if(!ClickedItems.Contains(item))
        {
            GoToBook(slot);
        }
        base.ActionGameAI(slot, data);
    }

    /// <summary>
    /// Keys are dragged only while the game is running and not paused; base.Update runs in every
    /// case.
    /// </summary>
    protected override void Update()
    {
        if(!gameStarted)
        {
            base.Update();
            return;
        }

        if(gamePaused)
        {
            base.Update();
            return;
        }

        DragItems();
        base.Update();
    }
}
