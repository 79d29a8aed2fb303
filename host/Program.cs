/*
 * Drives the game from text commands read from standard input, one per line until input ends,
 * after registering two scene builders and loading the splash scene. Each command is carried out
 * against the current scene's objects, and then one frame of FrameTime seconds runs, so scripts
 * see a key press or click only in that trailing frame before the engine clears it. The game scene
 * builder lays out the machine, claw, coin pools and UI in world coordinates and wires them into
 * GameManager fields. Button handlers are kept in Buttons keyed by object, and Look prints the
 * current state as text lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does what the Unity player would: builds the splash (scene 0) and the game (scene 1), runs
/// frames of 0.016 s and delivers the typed commands key, click, press, wait and look.
/// </summary>
public static class Program
{
    const float FrameTime = 0.016f;
    /// <summary>
    /// Layers 8 and 9 become the masks 1 &lt;&lt; 8 = 256 and 1 &lt;&lt; 9 = 512 below;
    /// Physics.Raycast only tests colliders whose layer bit is set, so layer-0 boxes such as the
    /// pooled coins are never hit through these masks.
    /// </summary>
    const int ItemLayer = 8;
    const int RowLayer = 9;
    /// <summary>
    /// Set anew each time the game scene is built; lambdas that read GM, and Look, use the instance
    /// built last, while method groups keep the instance they were made from.
    /// </summary>
    static GameManager GM;
    /// <summary>
    /// Press finds a key by name, so buttons that share a name (Menu, Next) resolve to the first
    /// one whose panel is active.
    /// </summary>
    static Dictionary<GameObject, Action> Buttons = new Dictionary<GameObject, Action>();

    static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Start()
    {
        // Engine.Load runs these builders by index after destroying every object, so each load of
        // a scene starts from nothing.
        Engine.Scenes[0] = Splash;
        Engine.Scenes[1] = Game;
        Engine.Load(0);
    }

    /// <summary>
    /// Carries out one command, then runs one frame.
    /// </summary>
    public static void Run(string command)
    {
        // Splits only at the first space, so the argument may contain spaces, as in "click Main
        // Camera"; a command with no space gets an empty argument.
        string[] words = command.Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        // Both lookups consider only objects active in the hierarchy, so a button on a hidden
        // panel cannot be pressed; each is null when nothing matches.
        GameObject target = Engine.Objects.FirstOrDefault(o => o.name == arg && o.activeInHierarchy);
        GameObject button = Buttons.Keys.FirstOrDefault(o => o.name == arg && o.activeInHierarchy);
        // A case whose when-guard fails falls to default, so an unknown key name, a name with no
        // active object or button, or an unparsable wait prints can't and still runs the trailing
        // frame.
        switch (words[0])
        {
            case "key" when Enum.TryParse(arg, out KeyCode key):
                Engine.Press(key);
                break;
            case "click" when target != null:
                // The object's screen point under the main camera becomes the mouse position,
                // which scripts see during the frame run at the end of Run.
                Engine.Click(Camera.main.WorldToScreenPoint(target.transform.position));
                break;
            case "press" when button != null:
                // A throwing handler is printed instead of ending the input loop.
                try
                {
                    Buttons[button]();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
                break;
            case "wait" when float.TryParse(arg, out float seconds):
                // Frames run while the summed time stays below the argument: wait 0.05 steps at 0,
                // 0.016, 0.032 and 0.048, four frames, plus the one every command adds.
                for (float t = 0; t < seconds; t += FrameTime)
                {
                    Engine.Frame(FrameTime);
                }
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("can't: " + command);
                break;
        }
        // Every command, look and refused ones included, ends with this frame; Engine.Frame then
        // clears keys and the click, so each lasts exactly one frame, and look shows the state
        // from before it.
        Engine.Frame(FrameTime);
    }

    static void Look()
    {
        Console.WriteLine("scene " + Engine.Scene);
        // With no object named Canvas, as in the splash scene, Children(null) matches every active
        // root object, so those are printed as panels instead.
        foreach (GameObject panel in Children(Engine.Objects.FirstOrDefault(o => o.name == "Canvas")))
        {
            Console.WriteLine("panel " + Tree(panel));
        }
        // Each active object yields its TextMesh and its Text, either possibly null; a null
        // component or null text prints nothing, and an object with both prints two lines.
        foreach (Component c in Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => new Component[] { o.GetComponent<TextMesh>(), o.GetComponent<Text>() }))
        {
            string text = c is TextMesh mesh ? mesh.text : (c as Text)?.text;
            if (text != null)
            {
                Console.WriteLine("text " + c.name + ": " + text);
            }
        }
        // The splash scene has no GameManager, so the rest prints only in the game scene.
        if (Engine.Scene == 0)
        {
            return;
        }
        Console.WriteLine("skin " + GM.VendingMachineRenderer.materials[0].name);
        Console.WriteLine("camera " + GM.CurrentCameraMode + " " + Camera.main.transform.position);
        Console.WriteLine("arrows " + string.Join(" ", GM.VendingRows.Where(r => r.Arrow.activeSelf).Select(r => r.Arrow.name)));
        foreach (GameObject item in GM.DroppedItems)
        {
            VendingItem v = item.GetComponent<VendingItem>();
            // Open wins over review and review over bought, so an opened egg reads open even if it
            // was reviewed.
            string state = v.IsOpen ? "open" : v.GoToItemReview ? "in review" : "bought";
            // Only active children are listed, so an unopened egg shows Shell and an opened one
            // Toy, since Egg.OpenEgg swaps them.
            Console.WriteLine("item " + item.name + " " + item.transform.position + " " + state + ", shows " + string.Join(" ", Children(item).Select(o => o.name)));
        }
        Console.WriteLine("claw " + GM.GetComponent<ClawController>().Claw.position);
    }

    static IEnumerable<GameObject> Children(GameObject parent)
    {
        // Checks activeSelf only, not the hierarchy; a null parent matches root objects, because
        // their parent transform is null.
        return Engine.Objects.Where(o => o.activeSelf && o.transform.parent == parent?.transform);
    }

    // An object and its active children, as Name[Child Child[Grandchild]].
    static string Tree(GameObject o)
    {
        string children = string.Join(" ", Children(o).Select(Tree));
        return o.name + (children == "" ? "" : "[" + children + "]");
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject o = new GameObject(name);
        // Positions are world coordinates: the transform keeps them as given, and parenting
        // afterwards does not move the object.
        o.transform.position = new Vector3(x, y, z);
        o.transform.parent = parent;
        return o;
    }

    static GameObject Box(string name, float x, float y, float z, float size, string tag, int layer = 0)
    {
        GameObject o = Make(name, null, x, y, z);
        o.tag = tag;
        o.layer = layer;
        // An axis-aligned cube of edge size centred on the object, used by raycasts and trigger
        // checks.
        o.AddComponent<Collider>().size = new Vector3(size, size, size);
        return o;
    }

    static GameObject Button(string name, GameObject panel, Action handler)
    {
        GameObject button = Make(name, panel.transform);
        // Replaces any handler already kept for this object.
        Buttons[button] = handler;
        return button;
    }

    // A UI panel under parent, set into the GameManager field named "UI_" + name.
    static GameObject Panel(string name, GameObject parent)
    {
        GameObject panel = Make(name, parent.transform);
        // GameManager needs a public field named UI_ plus the panel name; otherwise GetField gives
        // null and SetValue throws. Tut_1 to Tut_5 and RotatingBG depend on this too.
        typeof(GameManager).GetField("UI_" + name).SetValue(GM, panel);
        return panel;
    }

    static void Fader(Transform parent)
    {
        GameObject fader = Make("Fader", parent);
        // ScreenFader's Awake takes the Image from its own object, so both go on the same object.
        fader.AddComponent<Image>();
        fader.AddComponent<ScreenFader>();
    }

    static void Splash()
    {
        Make("Splash").AddComponent<MoveToGameScene>();
        Fader(null);
    }

    static GameObject EggPrefab(string name)
    {
        // Tagged Item on ItemLayer so that ItemMask raycasts can hit the egg.
        GameObject egg = Box(name, 0, 0, 0, 0.8f, "Item", ItemLayer);
        egg.AddComponent<VendingItem>();
        egg.AddComponent<Egg>();
        // Egg.OpenEgg finds these children by name, hiding Shell and showing Toy, so the names
        // must stay as they are.
        Make("Shell", egg.transform);
        Make("Toy", egg.transform).SetActive(false);
        // Engine.Prefab takes the egg and its children out of the scene, so it never updates or
        // prints; Resources.Load with this path returns it for copying.
        Engine.Prefab("VendingMachineItems/" + name, egg);
        return egg;
    }

    static GameObject[] Pool(int cents)
    {
        // Five coins per value; ToArray creates them once instead of on every read of the
        // sequence.
        return Enumerable.Range(0, 5).Select(i =>
        {
            // Parked at y -20, untagged on layer 0 and inactive until used; Coin.OnTriggerEnter
            // adds Cents when one overlaps the coin slot, then deactivates it.
            GameObject coin = Box("Coin", 0, -20, 0, 0.3f, "Untagged");
            coin.AddComponent<Coin>().Cents = cents;
            coin.SetActive(false);
            return coin;
        }).ToArray();
    }

    static void Game()
    {
        // Destroyed buttons from an earlier build would still match by name, so the old entries
        // are dropped before new ones are made.
        Buttons.Clear();
        GameObject manager = Make("GameManager");
        GM = manager.AddComponent<GameManager>();
        ClawController claw = manager.AddComponent<ClawController>();
        SoundManager sounds = GM.SM = manager.AddComponent<SoundManager>();
        sounds.Source = manager.AddComponent<AudioSource>();
        sounds.ClickClip = new AudioClip { name = "Click" };
        sounds.ClearCashClip = new AudioClip { name = "ClearCash" };
        sounds.GameOverClip = new AudioClip { name = "GameOver" };
        sounds.FinishClip = new AudioClip { name = "Finish" };
        sounds.BuyitemClip = new AudioClip { name = "BuyItem" };
        sounds.PushItemClip = new AudioClip { name = "PushItem" };
        GM.S = manager.AddComponent<Socials>();
        GM.S.RateURL = "https://example.com/rate";
        manager.AddComponent<VideoAdHandler>();
        manager.AddComponent<GoogleAnalyticsV4>();
        manager.AddComponent<AdsHandler>();
        manager.AddComponent<vg_interstitial>();
        // Egg.OpenEgg finishes a level when ItemsBought equals Levels[CurrentLevel]: level index 0
        // needs one egg and index 4 needs three, and the five entries match the five Level_
        // buttons.
        GM.Levels = new[] { 1, 1, 2, 2, 3 };
        GM.ItemMask = new LayerMask { value = 1 << ItemLayer };
        GM.RowMask = new LayerMask { value = 1 << RowLayer };
        GM.CoinRemover = Make("CoinRemover").AddComponent<ParticleSystem>();

        // The machine stands at the origin, its front towards -z: rows 1 to 4 left to right, each
        // with three eggs from front to back, the buttons at the right, the coin buttons at the left.
        GameObject camera = Make("Main Camera");
        // Camera.main only finds an active object tagged MainCamera.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GM.Cam_Front = Make("Cam_Front", null, 0, 0, -10).transform;
        GM.Cam_Top = Make("Cam_Top", null, 0, 10, 0).transform;
        // Pitch 90 turns forward from +z to (0, -1, 0), so this view looks straight down;
        // Cam_Front, unrotated, looks along +z at the machine's front.
        GM.Cam_Top.eulerAngles = new Vector3(90, 0, 0);
        GameObject machine = Make("VendingMachine");
        GM.VendingMachineRenderer = machine.AddComponent<MeshRenderer>();
        GM.VendingMachineMaterials = Enumerable.Range(0, 3).Select(i => new Material { name = "Skin_" + i }).ToArray();
        GM.MoneyInVendingMachineTxt = Make("MoneyText", machine.transform, 5, 3, -1.5f).AddComponent<TextMesh>();
        GameObject[] eggs = { EggPrefab("Egg_Red"), EggPrefab("Egg_Blue") };
        GM.VendingRows = new VendingRow[4];
        for (int n = 1; n <= 4; n++)
        {
            // Rows 1 to 4 get x = -3, -1, 1 and 3; row 2, for example, sits at x -1 and costs 50 ×
            // 2 = 100 cents.
            float x = 2 * n - 5;
            VendingRow row = GM.VendingRows[n - 1] = new VendingRow { Items = eggs, Price = 50 * n };
            // Three spawns per row at z -1, 0 and 1, from front to back, all with the same name.
            row.ItemSpawns = new[] { -1f, 0f, 1f }.Select(z => Make("Spawn_" + n, machine.transform, x, 0, z).transform).ToArray();
            row.ItemSpawn = Make("Back_" + n, machine.transform, x, 0, 2).transform;
            row.ItemDropPosition = Make("Drop_" + n, machine.transform, x, -3, -1.5f).transform;
            row.PriceTxt = Make("Price_" + n, machine.transform, x, -1, -1.5f).AddComponent<TextMesh>();
            row.Arrow = Make("Arrow_" + n, machine.transform, x, 2, -1);
            row.Arrow.SetActive(false);
            // Button_n sits at y 3 - n (2 down to -1) and carries Row n - 1; its NumberButton tag
            // makes ClearCash.Pressed buy from that row.
            Box("Button_" + n, 5, 3 - n, -1.5f, 0.5f, "NumberButton", ItemLayer).AddComponent<ClearCash>().Row = n - 1;
        }
        // This box keeps Row 0, but its tag is not NumberButton, so pressing it buys nothing.
        Box("ClearCash", 5, -2, -1.5f, 0.5f, "ClearCash", ItemLayer).AddComponent<ClearCash>();
        Box("Coin_1d", -6, 2, -1.5f, 0.5f, "Coin_1d", ItemLayer);
        Box("Coin_10c", -6, 1, -1.5f, 0.5f, "Coin_10c", ItemLayer);
        Box("Coin_50c", -6, 0, -1.5f, 0.5f, "Coin_50c", ItemLayer);
        // As a trigger the slot gets overlaps with the non-trigger coin boxes; a 0.3 coin touches
        // this 1-unit box when its centre lies within 0.65 of the slot's on every axis.
        GM.CoinSpawnPos = Box("CoinSpawnPos", 6, 4, 0, 1, "CoinSlot").transform;
        GM.CoinSpawnPos.GetComponent<Collider>().isTrigger = true;
        GM.Pool_Coins_1d = Pool(100);
        GM.Pool_Coins_10c = Pool(10);
        GM.Pool_Coins_50c = Pool(50);
        GM.ItemReviewPos = Make("ItemReviewPos", null, 0, -1, -5).transform;
        Make("Handle", null, 4, -3, -1).AddComponent<HandleRotation>();

        // The claw hangs above row 1's front egg; Row_1, in front of that row, starts a grab.
        Box("Row_1", -3, 1.5f, -3, 0.5f, "Untagged", RowLayer);
        // With ClawController's default Depth of 3, the claw goes from y 3 down to y 0, the height
        // of row 1's front egg at (-3, 0, -1).
        claw.Claw = Make("Claw", null, -3, 3, -1).transform;
        claw.Hooks = new[] { "Hook_L", "Hook_R" }.Select(name =>
        {
            GameObject hook = Make(name, claw.Claw, -3, 3, -1);
            hook.AddComponent<HingeJoint>();
            return hook.AddComponent<Hook>();
        }).ToArray();
        // Made as a root and then parented to the claw so it follows the claw's Translate; as a
        // trigger it gets OnTriggerEnter from the non-trigger egg boxes.
        GameObject hookCol = Box("HookCol", -3, 3, -1, 0.5f, "Untagged");
        hookCol.transform.parent = claw.Claw;
        hookCol.GetComponent<Collider>().isTrigger = true;
        hookCol.AddComponent<HookCol>();

        GameObject canvas = Make("Canvas");
        GameObject menu = Panel("MainMenu", canvas);
        Button("Play", menu, () => GM.StartGame());
        Button("Endless", menu, () => GM.StartGame(true));
        Button("Levels", menu, GM.ShowLevelSelection);
        GameObject houseAd = Make("HouseAd", menu.transform);
        houseAd.AddComponent<Image>();
        houseAd.AddComponent<HouseAdsScaler>();
        GameObject levels = Panel("LevelSelection", canvas);
        for (int i = 1; i <= 5; i++)
        {
            GameObject level = Button("Level_" + i, levels, null);
            // The handler belongs to a component on the button itself, so Button registers null
            // first and the entry is replaced once the component exists.
            Buttons[level] = level.AddComponent<Game_LevelButton>().LevelButtonPressed;
            Make("LevelLock", level.transform);
        }
        Button("Menu", levels, GM.BackToMainMenu);
        GameObject inGame = Panel("InGame", canvas);
        Button("Pause", inGame, GM.PauseTheGame);
        GM.NewSkinsTextObject = Make("NewSkins", Button("Skins", inGame, GM.ShowSkinsMenu).transform);
        GameObject cameraButton = Button("Camera", inGame, GM.SwitchCameraModeNow);
        cameraButton.AddComponent<Text>().text = "Camera";
        cameraButton.AddComponent<CamModeUnlockedtext>();
        Button("Tutorial", inGame, GM.StartTutorial);
        GameObject pause = Panel("PauseMenu", canvas);
        // Resume calls the same handler as Pause.
        Button("Resume", pause, GM.PauseTheGame);
        Button("ClearItems", pause, GM.ClearItems);
        Button("Menu", pause, GM.BackToMainMenu);
        GameObject skins = Panel("SkinsMenu", canvas);
        for (int i = 0; i < 3; i++)
        {
            // Copying the loop variable gives each lambda its own index; capturing i would leave
            // every Skin_ button calling with 3.
            int skin = i;
            Button("Skin_" + i, skins, () => GM.SelectOrUnlockVendingMachineSkin(skin));
        }
        Button("Close", skins, GM.CloseSkinsMenu);
        GameObject finished = Panel("LevelFinished", canvas);
        GM.NextContinueLevelButton = Button("Next", finished, GM.NextLevel).AddComponent<Text>();
        Button("Menu", finished, GM.BackToMainMenu);
        GameObject failed = Panel("LevelFailed", canvas);
        Button("Replay", failed, GM.ReplayLevel);
        Button("Menu", failed, GM.BackToMainMenu);
        GameObject tutorial = Panel("Tutorial", canvas);
        for (int i = 1; i <= 5; i++)
        {
            // Only Tut_1 starts active, so the first page shows first.
            Panel("Tut_" + i, tutorial).SetActive(i == 1);
        }
        Button("Next", tutorial, GM.NextTutorial);
        // Hidden, so this Next is found by press only once the tutorial is shown.
        tutorial.SetActive(false);
        Panel("RotatingBG", canvas);
        claw.ControlsMenu = Make("ControlsMenu", canvas.transform);
        claw.ControlsMenu.SetActive(false);
        Fader(canvas.transform);
    }
}
