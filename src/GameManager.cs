/*
 * Runs a vending-machine game: it switches between menus and play, takes mouse clicks on items,
 * coin slots, buttons and rows, keeps the machine's money in cents, and marks which rows a level
 * asks the player to buy from. PauseGame is the shared gate: while it is set, Update handles only
 * camera keys and Escape. Level start, replay, failure and finish run as coroutines that wait for
 * the ScreenFader to finish fading in before swapping UI panels, then fade back out. Progress,
 * unlocked skins, the camera mode and ad-reward kinds are stored in PlayerPrefs, and VendingRow
 * objects call back into AddMoney and DroppedItems when an item is bought.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public enum CameraMode { FrontView, TopView };

    /// <summary>
    /// When set, ShowLevel marks no rows and NextLevel does not advance CurrentLevel.
    /// </summary>
    public bool EndlessMode;

    public Socials S;

    [Header("Cameras")]
    public CameraMode CurrentCameraMode;
    public Transform Cam_Front;
    public Transform Cam_Top;

    [Header("UI")]
    public GameObject UI_LevelFinished;
    public GameObject UI_LevelFailed;
    public GameObject UI_PauseMenu;
    public GameObject UI_MainMenu;
    public GameObject UI_InGame;
    public GameObject UI_Tutorial;
    public GameObject UI_RotatingBG;
    public GameObject UI_LevelSelection;
    public GameObject UI_SkinsMenu;
    public GameObject UI_Tut_1;
    public GameObject UI_Tut_2;
    public GameObject UI_Tut_3;
    public GameObject UI_Tut_4;
    public GameObject UI_Tut_5;
    public GameObject NewSkinsTextObject;
    public ParticleSystem CoinRemover;
    public Transform ItemReviewPos;
    public Transform CoinSpawnPos;
    /// <summary>
    /// Set back to 0 by ResetGameObjects on next level, replay and return to the main menu.
    /// </summary>
    public int ItemsBought;
    /// <summary>
    /// Credit in cents; CentsToString turns it into the text shown on the machine.
    /// </summary>
    public int MoneyInVendingMachine;
    public MeshRenderer VendingMachineRenderer;
    public TextMesh MoneyInVendingMachineTxt;
    public Text NextContinueLevelButton;
    /// <summary>
    /// Index of the tutorial panel now showing, 0 to 4; NextTutorial only advances when it matches
    /// the active panel.
    /// </summary>
    public int TutorialStep;

    [Header("Level Settings")]
    public int CurrentLevel;
    public int SelectedMaterial;
    /// <summary>
    /// Each entry is how many rows a level marks for purchase, so none may exceed
    /// VendingRows.Length.
    /// </summary>
    public int[] Levels;
    [Header("GameObject Pools")]
    public GameObject[] Pool_Coins_1d;
    public GameObject[] Pool_Coins_10c;
    public GameObject[] Pool_Coins_50c;

    public bool PauseGame;
    public List<GameObject> DroppedItems = new List<GameObject>();
    [Header("Rows")]
    public VendingRow[] VendingRows;
    public Material[] VendingMachineMaterials;

    [Header("Layer Masks")]
    public LayerMask RowMask;
    public LayerMask ItemMask;

    [Header("Scripts")]
    public SoundManager SM;
    float GameTimer;
    int CoinInPool;
    int CanInPool;
    int ActiveCans;
    int MaxActiveCans = 10;
    [HideInInspector]
    public VendingItem LastReviewedItem;
    /// <summary>
    /// 0 means the tutorial panel is not timed; StartTutorial sets it to 1 and Update counts it up
    /// from there.
    /// </summary>
    float TutorialTimer = 0;
    /// <summary>
    /// Price of the last row ShowLevel marked; the first tutorial step waits until this much money
    /// is in the machine.
    /// </summary>
    int TutorialObjectprice = 0;

    void Start()
    {
        CloseAllMenus_UI();
        UI_MainMenu.SetActive(true);
        PauseGame = true;
        // Skin 0 is always unlocked, so the saved SelectedMaterial, which defaults to 0 when
        // unset, always has a usable material.
        PlayerPrefs.SetInt("VendingMachineSkin_0_Unlocked", 1);
        SelectedMaterial = PlayerPrefs.GetInt("SelectedMaterial");
        Debug.Log("SelectedMaterial: " + SelectedMaterial);
        SelectOrUnlockVendingMachineSkin(SelectedMaterial);
        MoneyInVendingMachineTxt.text = CentsToString(MoneyInVendingMachine);
        // Fills every row once at startup; later purchases refill rows one item at a time through
        // VendingRow.AddItem.
        FillAllRows();

        SwitchCameraMode(CameraMode.FrontView);
    }

    void Update()
    {
        #region camera mode switching
        if (Input.GetKeyDown(KeyCode.L))
        {
            SwitchCameraMode(CameraMode.FrontView);
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            SwitchCameraMode(CameraMode.TopView);
        }

        #endregion
        #region pause

        // Escape toggles pause only during play or from the pause menu, never while a finish,
        // fail, level-select, main or skins screen is up.
        if (Input.GetKeyDown(KeyCode.Escape) && !UI_LevelFinished.activeSelf && !UI_LevelFailed.activeSelf && !UI_LevelSelection.activeSelf && !UI_MainMenu.active && !UI_SkinsMenu.activeSelf)
        {
            SM.ClickSound();
            PauseTheGame();
        }

        #endregion

        // Everything below, including coin keys, clicks and both timers, stops while paused.
        if (PauseGame)
        {
            return;
        }

        
        #region spawn coins
        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            SpawnCoin(1);
        }
        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            SpawnCoin(2);
        }
        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            SpawnCoin(3);
        }
        #endregion
        
        // Clicks are tested first against ItemMask; a hit on any known tag sets HitButtons, which
        // stops the second raycast against the rows.
        if (Input.GetMouseButtonDown(0))
        {
            bool HitButtons = false;
            Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit mouseHit;
            if (Physics.Raycast(mouseRay, out mouseHit, 500f, ItemMask))
            {
                if(mouseHit.transform.CompareTag("Item"))
                {
                    HitButtons = true;
                    // An item moves through three click states, checked in order: opened items are
                    // removed, items flagged for review have their Egg opened, and bought items
                    // are shown for review in place of the previous one.
                    if(mouseHit.transform.GetComponent<VendingItem>().IsOpen)
                    {
                        mouseHit.transform.GetComponent<VendingItem>().RemoveItem();
                    }
                    else if (mouseHit.transform.GetComponent<VendingItem>().GoToItemReview)
                    {
                        mouseHit.transform.GetComponent<Egg>().OpenEgg();
                    }
                    else if(mouseHit.transform.GetComponent<VendingItem>().Bought)
                    {
                        if(LastReviewedItem != null)
                        {
                            LastReviewedItem.RemoveItem();
                        }

                        mouseHit.transform.GetComponent<VendingItem>().ReviewItem();
                        LastReviewedItem = mouseHit.transform.GetComponent<VendingItem>();
                    }
                }
                if (mouseHit.transform.CompareTag("ClearCash"))
                {
                    SM.ClearCashSound();
                    mouseHit.transform.GetComponent<ClearCash>().Pressed();
                    // Adding the negative of the current credit brings the total to 0.
                    AddMoney(-MoneyInVendingMachine);
                    HitButtons = true;
                }
                if (mouseHit.transform.CompareTag("NumberButton"))
                {
                    SM.ClickSound();
                    mouseHit.transform.GetComponent<ClearCash>().Pressed();
                    HitButtons = true;
                }
                if (mouseHit.transform.CompareTag("Coin_1d"))
                {
                    SM.ClickSound();
                    SpawnCoin(1);
                    HitButtons = true;
                }
                if (mouseHit.transform.CompareTag("Coin_50c"))
                {
                    SM.ClickSound();
                    // Tag to pool mapping: 1 is the 1d pool, 2 the 10c pool and 3 the 50c pool,
                    // the same indices as the keypad keys.
                    SpawnCoin(3);
                    HitButtons = true;
                }
                if (mouseHit.transform.CompareTag("Coin_10c"))
                {
                    SM.ClickSound();
                    SpawnCoin(2);
                    HitButtons = true;
                }
            }
            if(HitButtons)
            {
                return;
            }
            // Only a click on the row named Row_1 in front view starts the claw.
            if (Physics.Raycast(mouseRay, out mouseHit, 500f, RowMask))
            {
                if(mouseHit.transform.name == "Row_1")
                {
                    if (CurrentCameraMode == CameraMode.FrontView)
                        GetComponent<ClawController>().Grab();
                }
            }
        }

        GameTimer += Time.deltaTime;

        #region Tutorial menu
        // Counts only while at least 1; once past 12, about 11 unpaused seconds after
        // StartTutorial, it hides the tutorial and resets to 0, which stops the count.
        if (TutorialTimer >= 1)
        {
            TutorialTimer += Time.deltaTime;
            if(TutorialTimer > 12)
            {
                TutorialTimer = 0;
                UI_Tutorial.SetActive(false);
            }
        }

        #endregion
    }

    public void SwitchCameraModeNow()
    {
        // Camera-mode switching is locked until PlayerPrefs marks it unlocked; until then the
        // button starts a reward video tagged with reward kind 2.
        if(PlayerPrefs.GetInt("CameraModeUnlocked") == 1)
        {
            if(CurrentCameraMode == CameraMode.FrontView)
            {
                SwitchCameraMode(CameraMode.TopView);
            }
            else if(CurrentCameraMode == CameraMode.TopView)
            {
                SwitchCameraMode(CameraMode.FrontView);
            }

            FindObjectOfType<CamModeUnlockedtext>().transform.GetComponent<Text>().text = "Unlocked";
        }
        else
        {
            PlayerPrefs.SetInt("RewardVideoReward", 2);
            VideoAdHandler.instance.ShowAdvertisement();
            GoogleAnalyticsV4.instance.LogEvent("Ads", "Reward video", "Called: unlock Camera mode", 1);
        }
        
    }

    /// <summary>
    /// Copies the pose of the chosen anchor onto the main camera; top view also parents the camera
    /// to Cam_Top so it follows that anchor, while front view detaches it.
    /// </summary>
    public void SwitchCameraMode(CameraMode CM)
    {
        if (CM == CameraMode.FrontView)
        {
            CurrentCameraMode = CameraMode.FrontView;
        }
        if (CM == CameraMode.TopView)
        {
            CurrentCameraMode = CameraMode.TopView;
        }

        

        if (CurrentCameraMode == CameraMode.FrontView)
        {
            Camera.main.transform.position = Cam_Front.position;
            Camera.main.transform.eulerAngles = Cam_Front.eulerAngles;
            Camera.main.transform.parent = null;
        }

        if (CurrentCameraMode == CameraMode.TopView)
        {
            Camera.main.transform.position = Cam_Top.position;
            Camera.main.transform.eulerAngles = Cam_Top.eulerAngles;
            Camera.main.transform.parent = Cam_Top;
        }
    }

    public void NextTutorial()
    {
        // Each tutorial step needs both its panel showing and TutorialStep matching; the first step
        // also waits until enough money for the level item is in the machine.
        if (UI_Tut_1.activeSelf == true && TutorialStep == 0)
        {
            if(MoneyInVendingMachine >= TutorialObjectprice)
            {
                UI_Tut_1.SetActive(false);
                UI_Tut_2.SetActive(true);
                TutorialStep++;
            }
        }
        else if (UI_Tut_2.activeSelf == true && TutorialStep == 1)
        {
            UI_Tut_2.SetActive(false);
            UI_Tut_3.SetActive(true);
            TutorialStep++;
        }
        else if (UI_Tut_3.activeSelf == true && TutorialStep == 2)
        {
            UI_Tut_3.SetActive(false);
            UI_Tut_4.SetActive(true);
            TutorialStep++;
        }
        else if (UI_Tut_4.activeSelf == true && TutorialStep == 3)
        {
            UI_Tut_4.SetActive(false);
            UI_Tut_5.SetActive(true);
            TutorialStep++;
        }
        else if (UI_Tut_5.activeSelf == true && TutorialStep == 4)
        {
            // The last step ends the tutorial without raising TutorialStep, so further calls do
            // nothing until StartTutorial resets it.
            UI_Tut_5.SetActive(false);
            UI_Tutorial.SetActive(false);
        }
    }

    /// <summary>
    /// Hides every menu panel; callers then enable the one they want, so only one is shown at a
    /// time. The tutorial panels are left as they are.
    /// </summary>
    void CloseAllMenus_UI()
    {
        UI_LevelFinished.SetActive(false);
        UI_LevelFailed.SetActive(false);
        UI_PauseMenu.SetActive(false);
        UI_MainMenu.SetActive(false);
        UI_InGame.SetActive(false);
        UI_LevelSelection.SetActive(false);
        UI_SkinsMenu.SetActive(false);
    }

    /// <summary>
    /// Clears every row's level marker before a new set of rows is chosen.
    /// </summary>
    public void ResetlevelArrows()
    {
        for(int i = 0; i < VendingRows.Length; i++)
        {
            VendingRows[i].Arrow.SetActive(false);
            VendingRows[i].IsLevelItem = false;
        }
    }

    /// <summary>
    /// Zeroes the credit, refreshes its text through AddMoney(0), then, outside endless mode, marks
    /// Levels[CurrentLevel] distinct rows chosen at random.
    /// </summary>
    public void ShowLevel()
    {
        ResetlevelArrows();
        MoneyInVendingMachine = 0;
        AddMoney(0);
        if (EndlessMode)
        {
            return;
        }
        int ItemCount = Levels[CurrentLevel];
        List<VendingRow> ListOfRows = VendingRows.ToList();
        List<VendingRow> ShowRows = new List<VendingRow>();
        // Each picked row is removed from ListOfRows, so no row is picked twice. For example, with
        // 5 rows and a count of 2, the first pick is drawn from 5 rows and the second from the
        // remaining 4.
        for(int i = 0; i < ItemCount; i++)
        {
            int randomnum = Random.Range(0, ListOfRows.Count);
            ShowRows.Add(ListOfRows[randomnum]);
            ListOfRows.RemoveAt(randomnum);
        }

        for(int i = 0; i < ShowRows.Count; i++)
        {
            ShowRows[i].Arrow.SetActive(true);
            ShowRows[i].IsLevelItem = true;
            // Overwritten on every pass, so the tutorial ends up using the price of the last
            // marked row.
            TutorialObjectprice = ShowRows[i].Price;
        }
    }

    void ResetGameObjects()
    {
        ItemsBought = 0;
    }

    public void FillAllRows()
    {
        for(int i = 0; i < VendingRows.Length; i++)
        {
            VendingRows[i].PlaceItems();
        }
    }

    public void NextLevel()
    {
        PauseGame = false;
        ResetGameObjects();
        CloseAllMenus_UI();
        UI_InGame.SetActive(true);
        // Stops at the last index of Levels. With 5 levels, level index 4 stays 4 and that level
        // repeats.
        if (!EndlessMode && CurrentLevel < Levels.Length - 1)
        {
            CurrentLevel++;
        }
        
        ShowLevel();

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.ShowBanner();
        }
    }

    /// <summary>
    /// Index 1, 2 or 3 picks the pool. The first inactive coin is enabled at CoinSpawnPos; if the
    /// whole pool is active, or the index is anything else, nothing spawns.
    /// </summary>
    void SpawnCoin(int index)
    {
        if(index == 1)
        {
            for(int i = 0; i < Pool_Coins_1d.Length; i++)
            {
                if(!Pool_Coins_1d[i].activeSelf)
                {
                    Pool_Coins_1d[i].SetActive(true);
                    Pool_Coins_1d[i].transform.position = CoinSpawnPos.position;
                    break;
                }
            }
        }
        if (index == 2)
        {
            for (int i = 0; i < Pool_Coins_10c.Length; i++)
            {
                if (!Pool_Coins_10c[i].activeSelf)
                {
                    Pool_Coins_10c[i].SetActive(true);
                    Pool_Coins_10c[i].transform.position = CoinSpawnPos.position;
                    break;
                }
            }
        }
        if (index == 3)
        {
            for (int i = 0; i < Pool_Coins_50c.Length; i++)
            {
                if (!Pool_Coins_50c[i].activeSelf)
                {
                    Pool_Coins_50c[i].SetActive(true);
                    Pool_Coins_50c[i].transform.position = CoinSpawnPos.position;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Spawns nothing once MaxActiveCans cans are counted or the pool for ID has no inactive
    /// object; otherwise it counts one more and activates the first inactive object.
    /// </summary>
    void SpawnCan(Vector3 Pos, Vector3 Rot, int ID)
    {
        if (ActiveCans >= MaxActiveCans)
        {
            return;
        }
        if (!CheckPoolHasInactiveItem(ID))
        {
            return;
        }
        ActiveCans++;
        GameObject[] Can = GetCanPool(ID);
        for (int i = 0; i < Can.Length; i++)
        {
                if (!Can[i].activeSelf)
                {
                    Can[i].SetActive(true);
                    break;
                }
        }
    }

    GameObject[] GetCanPool(int ID)
    {
        // Reads a public field by name through reflection, so ID has to match a field named
        // Pool_Can_ followed by that number.
        return (GameObject[])this.GetType().GetField("Pool_Can_" + ID).GetValue(this);
    }

    bool CheckPoolHasInactiveItem(int ID)
    {
        bool PoolHasInactiveItem = false;
        GameObject[] Can = GetCanPool(ID);
        for(int i = 0; i < Can.Length; i ++)
        {
            if(!Can[i].activeSelf)
            {
                PoolHasInactiveItem = true;
                break;
            }
        }
        return PoolHasInactiveItem;
    }

    public void BackToMainMenu()
    {
        PauseGame = true;
        CloseAllMenus_UI();
        UI_MainMenu.SetActive(true);
        ResetGameObjects();
        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.HideBanner();
        }
    }

    /// <summary>
    /// Does nothing while the failed or finished screen shows. Otherwise it flips PauseGame, shows
    /// the pause menu or the in-game UI to match, and hides or shows the banner.
    /// </summary>
    public void PauseTheGame()
    {
        if(UI_LevelFailed.activeSelf)
        {
            return;
        }
        if (UI_LevelFinished.activeSelf)
        {
            return;
        }
        PauseGame = !PauseGame;
        CloseAllMenus_UI();
        if (PauseGame)
        {
            UI_PauseMenu.SetActive(true);

            if (AdsHandler.Instance != null)
            {
                AdsHandler.Instance.HideBanner();
            }
        }
        if (!PauseGame)
        {
            UI_InGame.SetActive(true);

            if (AdsHandler.Instance != null)
            {
                AdsHandler.Instance.ShowBanner();
            }
        }
    }

    public void ShowLevelSelection()
    {
        CloseAllMenus_UI();
        UI_LevelSelection.SetActive(true);
    }

    public void ShowSkinsMenu()
    {
        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.HideBanner();
        }

        // Pauses play while the skins menu is open; CloseSkinsMenu clears the pause again.
        PauseGame = true;
        CloseAllMenus_UI();
        UI_SkinsMenu.SetActive(true);
    }

    public void CloseSkinsMenu()
    {
        PauseGame = false;
        CloseAllMenus_UI();
        UI_InGame.SetActive(true);

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.ShowBanner();
        }
    }

    public void StartGame(bool EndlessModeSelected = false)
    {
        StartCoroutine(StartgameIE(EndlessModeSelected));
    }

    /// <summary>
    /// Pauses play until the screen is fully faded in, so the level setup and panel swap happen
    /// behind the fade.
    /// </summary>
    public IEnumerator StartgameIE(bool EndlessModeSelected = false)
    {
        EndlessMode = EndlessModeSelected;
        PauseGame = true;
        ScreenFader Sf = Object.FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();
        while (!Sf.FadingInDone)
        {
            yield return null;
        }

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.ShowBanner();
        }

        if (EndlessMode)
        {
            // Endless mode always plays from level index 0.
            CurrentLevel = 0;
        }

        PauseGame = false;
        // Called after PauseGame is cleared; it also resets the money to 0.
        ShowLevel();

        CloseAllMenus_UI();
        UI_InGame.SetActive(true);
        GetComponent<ClawController>().ControlsMenu.SetActive(true);

        Sf.StartFadeOut();
    }

    public void StartTutorial()
    {
        // The tutorial shows only for the first three level indices (0 to 2) or in endless mode.
        // It opens on panel 1 with the step at 0 and starts the 12-second timer.
        if (CurrentLevel <= 2 || EndlessMode)
        {
            UI_Tutorial.SetActive(true);
            TutorialTimer = 1;
            TutorialStep = 0;

            UI_Tut_1.SetActive(true);
            UI_Tut_2.SetActive(false);
            UI_Tut_3.SetActive(false);
            UI_Tut_4.SetActive(false);
            UI_Tut_5.SetActive(false);
        }
    }

    public void ReplayLevel()
    {
        StartCoroutine(ReplayIE());
    }

    /// <summary>
    /// Restarts play without calling ShowLevel, so the marked rows, prices and credit stay as they
    /// were and only ItemsBought is reset.
    /// </summary>
    public IEnumerator ReplayIE()
    {
        PauseGame = true;
        ScreenFader Sf = Object.FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();
        while (!Sf.FadingInDone)
        {
            yield return null;
        }

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.ShowBanner();
        }

        Sf.ShowAdvertisement();

        // The short wait runs after the advertisement call and before the panels change.
        yield return new WaitForSeconds(0.1f);

        PauseGame = false;
        ResetGameObjects();
        CloseAllMenus_UI();
        UI_InGame.SetActive(true);

        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Level", "Replay game ", 1);
        }

        Sf.StartFadeOut();
    }

    /// <summary>
    /// A coroutine like the other end-of-level flows: callers must run it with StartCoroutine, or
    /// nothing after the first yield runs.
    /// </summary>
    public IEnumerator GameOver()
    {
        SM.GameOverSound();
        PauseGame = true;
        ScreenFader Sf = Object.FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();
        while (!Sf.FadingInDone)
        {
            yield return null;
        }

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.HideBanner();
        }

        Sf.ShowAdvertisement();

        yield return new WaitForSeconds(0.1f);

        CloseAllMenus_UI();
        UI_LevelFailed.SetActive(true);

        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Level", "GameOver", 1);
        }

        Sf.StartFadeOut();
    }

    public IEnumerator LevelFinished()
    {
        SM.FinishSound();
        PauseGame = true;

        if (EndlessMode)
        {
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Level", "Finished_EndlessMode", 1);
            }
        }
        else
        {
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Level", "Finished: " + CurrentLevel, 1);
            }
            // The stored count is 1-based, like the level buttons, while CurrentLevel is 0-based.
            // Finishing index 0 stores 2, which unlocks button 2. The value is only ever raised.
            if (PlayerPrefs.GetInt("Game_LevelsUnlocked") < CurrentLevel + 2)
            {
                PlayerPrefs.SetInt("Game_LevelsUnlocked", CurrentLevel + 2);
            }
        }

        ScreenFader Sf = Object.FindObjectOfType<ScreenFader>();
        Sf.StartFadeIn();
        while (!Sf.FadingInDone)
        {
            yield return null;
        }

        if (AdsHandler.Instance != null)
        {
            AdsHandler.Instance.HideBanner();
        }

        // After level index 3, the vg_interstitial component's loadbanner runs in place of the
        // fader's advertisement and the rate-me counter.
        if (CurrentLevel == 3)
        {
            Object.FindObjectOfType<vg_interstitial>().StartCoroutine(Object.FindObjectOfType<vg_interstitial>().loadbanner(0));
        }
        else
        {
            Sf.ShowAdvertisement();

            // Counts finishes; on the third one it resets to 0 and asks for a rating, so the
            // request comes every third such finish.
            PlayerPrefs.SetInt("ShowRateMe", PlayerPrefs.GetInt("ShowRateMe") + 1);
            if (PlayerPrefs.GetInt("ShowRateMe") >= 3)
            {
                PlayerPrefs.SetInt("ShowRateMe", 0);
                //Open rate me menu
                S.RateGame();
            }
        }

        yield return new WaitForSeconds(0.1F);

        CloseAllMenus_UI();
        UI_LevelFinished.SetActive(true);

        // The same button reads Continue in endless mode and Next Level otherwise.
        if (EndlessMode)
        {
            NextContinueLevelButton.text = "Continue";
        }
        else
        {
            NextContinueLevelButton.text = "Next Level";
        }

        Sf.StartFadeOut();
    }

    /// <summary>
    /// Accepts negative amounts to spend or clear credit. Above 9999 cents the text is held at
    /// 99,99, since CentsToString would show three dollar digits.
    /// </summary>
    public void AddMoney(int Cents)
    {
        MoneyInVendingMachine = MoneyInVendingMachine + Cents;

        MoneyInVendingMachineTxt.text = CentsToString(MoneyInVendingMachine);
        if (MoneyInVendingMachine > 9999)
        {
            MoneyInVendingMachineTxt.text = "$: 99,99";
        }
    }

    /// <summary>
    /// SelectedMaterial changes even for a locked skin, but only an unlocked one is saved and put
    /// on the renderer.
    /// </summary>
    public void SelectOrUnlockVendingMachineSkin(int ID)
    {
        SelectedMaterial = ID;
        if (PlayerPrefs.GetInt("VendingMachineSkin_" + ID + "_Unlocked") == 1)
        {
            Debug.Log("Selected skin: " + ID);
            PlayerPrefs.SetInt("SelectedMaterial", SelectedMaterial);
            // The renderer's materials property returns an array copy, so the edited array must be
            // assigned back for the skin to show. Only material slot 0 is replaced.
            Material[] materials = VendingMachineRenderer.materials;
            materials[0] = VendingMachineMaterials[SelectedMaterial];
            VendingMachineRenderer.materials = materials;
        }
        else
        {
            // A locked skin starts a reward video tagged with reward kind 1.
            PlayerPrefs.SetInt("RewardVideoReward", 1);
            VideoAdHandler.instance.ShowAdvertisement();
            GoogleAnalyticsV4.instance.LogEvent("Ads", "Reward video", "Called", 1);
        }

        // The new-skins notice hides only when every skin index has its unlock key set. An unset
        // key reads as 0 and keeps the notice.
        bool skinshavebeenunlocked = true;
        for(int i = 0; i < VendingMachineMaterials.Length; i++)
        {
            if(PlayerPrefs.GetInt("VendingMachineSkin_" + i + "_Unlocked") == 0)
            {
                skinshavebeenunlocked = false;
            }
        }

        if(skinshavebeenunlocked)
        {
            NewSkinsTextObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys every item bought this round; entries already destroyed compare equal to null and
    /// are skipped. It then calls PauseTheGame, which flips the pause state, so calling it from the
    /// pause menu resumes play.
    /// </summary>
    public void ClearItems()
    {
        for (int i = 0; i < DroppedItems.Count; i++)
        {
            if (DroppedItems[i] != null)
            {
                Destroy(DroppedItems[i]);
            }
        }
        DroppedItems.Clear();
        PauseTheGame();
    }

    /// <summary>
    /// Splits cents into dollars by repeated subtraction and pads both parts to two digits. For
    /// example, 1205 gives 12 dollars and 5 cents, shown as $:12,05, and 50 gives $:00,50.
    /// </summary>
    public string CentsToString(int num)
    {
        int cents = num;
        int dollars = 0;
        while (cents >= 100)
        {
            cents -= 100;
            dollars++;
        }
        string dollarsStr = dollars.ToString();
        string centsStr = cents.ToString();
        if (dollars < 10)
        {
            dollarsStr = "0" + dollars.ToString();
        }
        if (dollars <= 0)
        {
            dollarsStr = "00";
        }
        if (cents < 10)
        {
            centsStr = "0" + cents.ToString();
        }
        if (cents <= 0)
        {
            centsStr = "00";
        }

        return "$:" + dollarsStr + "," + centsStr;
    }
}
