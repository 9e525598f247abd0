// The host's part (Unity's): builds the game's scenes, runs the frames and turns typed commands into what a player does.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Reads commands from standard input and plays them against the scenes it builds. Start must run
/// first, so that the scene table is filled and scene 0 exists. Each command names its target
/// through the same depth-first list of active objects that look numbers.
/// </summary>
public static class Host
{
    /// <summary>
    /// These are the only Animator parameters look prints, listed in this order and only when set;
    /// any other parameter stays unseen.
    /// </summary>
    static readonly string[] AnimatorBools = { "isWalk", "isRun", "isAttack1", "isAttack2", "isAttack3", "isAttack4", "hurt", "deathShoot", "Die" };

    public static void Main()
    {
        Start();
        string line;
        // The loop ends at end of input, when ReadLine gives null.
        while ((line = System.Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    // A fresh engine with the game's scenes, in scene 0 after its first frame.
    public static void Start()
    {
        Engine.Reset();
        Engine.scenes[0] = BuildHome;
        Engine.scenes[1] = BuildLevelSelection;
        // Indexes 2, 3 and 4 share BuildLevel, so every level scene gets the same layout and
        // values.
        Engine.scenes[2] = Engine.scenes[3] = Engine.scenes[4] = BuildLevel;
        // The load runs the builder registered above for index 0, which is BuildHome.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Runs of spaces count as one separator, so a blank line gives no words and is ignored.
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (words.Length == 0)
            {
                return;
            }
            if (words[0] == "look")
            {
                Look();
                return;
            }
            if (words[0] == "wait")
            {
                // The wait is turned into frames of 0.02 seconds: "wait 1" gives 50 frames and
                // "wait 0.5" gives 25. A missing or non-numeric value throws, and the catch below
                // reports it.
                for (int i = 0; i < System.Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / 0.02f); i++)
                {
                    Engine.Frame();
                }
                return;
            }
            // The second word may be an object's name or the number look printed before it.
            GameObject go = words.Length > 1 ? Find(words[1]) : null;
            if (go == null)
            {
                // With a second word, the target is simply not among the active objects. With a
                // single word other than look or wait, as in a bare "click", the command itself is
                // unknown.
                System.Console.WriteLine(words.Length > 1 ? "no active object " + words[1] : "unknown command: " + line);
                return;
            }
            switch (words[0])
            {
                case "click":
                    // An object without a Button makes GetComponent give null, and the resulting
                    // exception is reported as "cannot click …".
                    go.GetComponent<Button>().onClick.Invoke();
                    break;
                case "enter":
                case "exit":
                    // The null-conditional comparison rejects both an object with no Collider and
                    // one whose collider is not a trigger.
                    if (go.GetComponent<Collider>()?.isTrigger != true)
                    {
                        System.Console.WriteLine(go.name + " has no trigger");
                        break;
                    }
                    // The player's collider is passed as the argument, so the target reacts as if
                    // the player had walked in or out. Outside a level there is no FPSPlayer, and
                    // the call throws into the catch.
                    go.SendMessage(words[0] == "enter" ? "OnTriggerEnter" : "OnTriggerExit", Object.FindObjectOfType<FPSPlayer>().GetComponent<Collider>());
                    break;
                case "shoot":
                    // The damage is parsed first, so a missing or bad number fails before any
                    // event is raised.
                    int damage = int.Parse(words[2]);
                    // The fire-shot event is raised at the player's position before the damage is
                    // applied, so it still fires if the damage call then fails.
                    Singlton<levelManager>.Instance.CallFireShotEvent(Object.FindObjectOfType<FPSPlayer>().transform.position);
                    MonoBehaviour target = go.GetComponent<MonoBehaviour>();
                    // The first MonoBehaviour on the object is the one used. If its type has no
                    // public TakeDamage, GetMethod gives null and the call throws.
                    target.GetType().GetMethod("TakeDamage").Invoke(target, new object[] { damage, go.transform.position });
                    break;
                case "event":
                    // The third word is the name of the method to send; a missing third word
                    // throws into the catch.
                    go.SendMessage(words[2]);
                    break;
                default:
                    System.Console.WriteLine("unknown command: " + line);
                    break;
            }
        }
        catch (System.Exception e)
        {
            // GetBaseException unwraps the TargetInvocationException from the reflective
            // TakeDamage call, so the real cause is printed.
            System.Console.WriteLine("cannot " + line + ": " + e.GetBaseException().Message);
        }
    }

    // An active object by its name or by its number in look.
    public static GameObject Find(string name)
    {
        List<(GameObject go, int depth)> active = Active();
        // A numeric name indexes the list in look's order. A negative or too large number yields
        // the default tuple, whose null go leads to "no active object". A non-numeric name matches
        // the first object in that order, so an object actually named "3" can never be found by
        // name.
        return (int.TryParse(name, out int n) ? active.ElementAtOrDefault(n) : active.FirstOrDefault(a => a.go.name == name)).go;
    }

    static List<(GameObject go, int depth)> Active()
    {
        List<(GameObject, int)> active = new List<(GameObject, int)>();
        // Each scene root, meaning a transform with no parent, starts its own depth-first walk at
        // depth 0.
        foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Collect(root, 0, active);
        }
        return active;
    }

    static void Collect(Transform t, int depth, List<(GameObject, int)> active)
    {
        // An object that is not activeSelf is skipped together with its whole subtree. Children of
        // a hidden panel are therefore neither listed nor numbered, even when they are themselves
        // active.
        if (t.gameObject.activeSelf)
        {
            active.Add((t.gameObject, depth));
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), depth + 1, active);
            }
        }
    }

    // What a player sees: the scene, the time and the active objects.
    static void Look()
    {
        System.Console.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex}, time {Time.time:0.00}");
        List<(GameObject go, int depth)> active = Active();
        for (int n = 0; n < active.Count; n++)
        {
            GameObject go = active[n].go;
            // Indentation is two spaces per depth, and the number after # is the index that Find
            // accepts.
            string seen = new string(' ', 2 * active[n].depth) + "#" + n + " " + go.name;
            Transform t = go.transform;
            // A UI element sitting at its local origin prints no position; every other object
            // prints its world position.
            seen += t is RectTransform && t.localPosition.magnitude == 0 ? "" : " at " + t.position;
            // Only the x scale is checked and printed, so a scale that differs only in y or z is
            // not shown.
            seen += t.localScale.x == 1 ? "" : $" scale {t.localScale.x:0.00}";
            Image image = go.GetComponent<Image>();
            seen += image == null ? "" : $" fill {image.fillAmount:0.00}" + (image.sprite == null ? "" : " sprite " + image.sprite.name);
            Animator animator = go.GetComponent<Animator>();
            // With an animator but no set parameter, this appends a lone space, which TrimEnd
            // removes before printing.
            seen += animator == null ? "" : " " + string.Join(" ", AnimatorBools.Where(animator.GetBool));
            FPSPlayer player = go.GetComponent<FPSPlayer>();
            seen += player == null ? "" : " hit points " + player.hitPoints;
            WeaponBehavior weapon = go.GetComponent<WeaponBehavior>();
            seen += weapon == null ? "" : " ammo " + weapon.ammo;
            System.Console.WriteLine(seen.TrimEnd());
        }
    }

    static GameObject Make(string name, GameObject parent, params System.Type[] types)
    {
        GameObject go = new GameObject(name, types);
        if (parent != null)
        {
            // The parent is set after the components are added; a null parent leaves the object as
            // a scene root.
            go.transform.parent = parent.transform;
        }
        return go;
    }

    static GameObject Point(string name, GameObject parent, float x, float z)
    {
        GameObject go = Make(name, parent);
        // Points always lie on the ground plane, at y 0.
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    // A UI element: an image that can be clicked.
    static GameObject Ui(string name, GameObject parent, params UnityAction[] clicks)
    {
        // Every Ui element carries a RectTransform, an Image and a Button, and its listeners run
        // in the order they are given.
        GameObject go = Make(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        foreach (UnityAction click in clicks)
        {
            go.GetComponent<Button>().onClick.AddListener(click);
        }
        return go;
    }

    static Sprite[] Sprites(string name, int first, int count)
    {
        // Names count up from first. For example, Sprites("Weapon", 2, 7) gives Weapon2 to
        // Weapon8.
        return Enumerable.Range(first, count).Select(i => new Sprite { name = name + i }).ToArray();
    }

    static GameObject[] Children(GameObject go)
    {
        // This takes a snapshot of the direct children in their current order; grandchildren are
        // not included.
        return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToArray();
    }

    static void BuildHome()
    {
        GameObject ads = Make("AdManager", null, typeof(AdManager), typeof(GameManager));
        // AdManager and GameManager sit on the same object, and AdManager reads these ids to load
        // its ads.
        GameManager settings = ads.GetComponent<GameManager>();
        settings.isGoogleAds = true;
        settings.AppId = "app-id";
        settings.BannId = "banner-id";
        settings.InterStiId = "interstitial-id";
        settings.RewId = "rewarded-id";
        GameObject check = Make("CheckLatestVersion", null, typeof(RectTransform), typeof(CheckLatestVersion));
        GameObject panel = Make("UpdatePanel", check, typeof(RectTransform));
        Ui("UpdateButton", panel, check.GetComponent<CheckLatestVersion>().Click);
        // The panel is hidden only after its button is added, so the button is created under a
        // hidden parent and stays out of look until the panel is shown.
        panel.SetActive(false);
        GameObject home = Make("HomeScreen", null, typeof(RectTransform), typeof(HomeScreen));
        Ui("PlayButton", home, home.GetComponent<HomeScreen>().PlayButtonClick);
    }

    static void BuildLevelSelection()
    {
        VideoPlayer video = Make("VideoPlayer", null, typeof(RectTransform), typeof(VideoPlayer)).GetComponent<VideoPlayer>();
        // A five-second video, so the selection menu can be reached by waiting it out or by using
        // the skip button.
        video.length = 5;
        GameObject skip = Ui("SkipButton", null);
        GameObject screen = Make("SelectionScreen", null, typeof(RectTransform));
        GameObject selection = Make("Selection", screen, typeof(RectTransform), typeof(Slider));
        GameObject levels = Make("Levels", selection, typeof(RectTransform));
        for (int i = 1; i <= 3; i++)
        {
            GameObject level = Make("Level" + i, levels, typeof(RectTransform));
            // Each level gets seven children, Part0 to Part3 and then Star1 to Star3 (k 4 to 6
            // maps to 1 to 3), and each star holds a hidden Fill.
            for (int k = 0; k < 7; k++)
            {
                GameObject part = Make(k < 4 ? "Part" + k : "Star" + (k - 3), level, typeof(RectTransform));
                if (k >= 4)
                {
                    Make("Fill", part, typeof(RectTransform)).SetActive(false);
                }
            }
        }
        // The slider moves the three level items 300 units apart, at full scale when current and
        // 0.6 otherwise.
        Slider slider = selection.GetComponent<Slider>();
        slider.sliderParent = levels;
        slider.Left = Ui("LeftButton", selection).GetComponent<Button>();
        slider.Right = Ui("RightButton", selection).GetComponent<Button>();
        slider.diffreanceBtweenTwoItems = 300;
        slider.activeScale = 1;
        slider.inActiveScale = 0.6f;
        slider.animationSpeed = 5;
        LevelSelection menu = Make("LevelSelection", null, typeof(RectTransform), typeof(LevelSelection)).GetComponent<LevelSelection>();
        menu.videoPlayer = video;
        menu.SkipButton = skip;
        menu.SelectionScreen = screen;
        menu.Slider = slider;
        menu.Selection = selection;
        menu.playButton = Ui("PlayButton", screen, menu.PlayButtonClick);
        menu.backButton = Ui("BackButton", screen, menu.BackButtonClick);
        menu.LoadingBar = Make("LoadingBar", screen, typeof(RectTransform));
        menu.LoadingFill = Ui("LoadingFill", menu.LoadingBar).GetComponent<Image>();
        menu.LoadingBar.SetActive(false);
        menu.backBtns = Sprites("Back", 0, 3);
        menu.PlayBtns = Sprites("Play", 0, 3);
        menu.skipBtns = Sprites("Skip", 0, 3);
        // The selection screen starts hidden, so at first look lists only the video, the skip
        // button and the menu object.
        screen.SetActive(false);
    }

    static void BuildLevel()
    {
        GameObject player = Make("Player", null, typeof(FPSPlayer), typeof(CapsuleCollider), typeof(PlayerWeapons));
        player.tag = "Player";
        PlayerWeapons weapons = player.GetComponent<PlayerWeapons>();
        // There are nine weapons with 30 ammo each, and only index 2 is active at start. The
        // sprite names Weapon2 to Weapon8 below match indexes 2 to 8, and the first sprite shown,
        // Weapon2, matches that active weapon.
        weapons.weaponOrder = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            weapons.weaponOrder[i] = Make("Weapon" + i, player, typeof(WeaponBehavior));
            weapons.weaponOrder[i].GetComponent<WeaponBehavior>().ammo = 30;
            weapons.weaponOrder[i].SetActive(i == 2);
        }
        GameObject spawns = Make("FamilySpawns", null);
        // The three spawn points lie 30 units from the origin, to the north, west and east.
        Point("Spawn0", spawns, 0, 30);
        Point("Spawn1", spawns, -30, 0);
        Point("Spawn2", spawns, 30, 0);

        GameObject family = Make("Family", null, typeof(HitterZombie), typeof(Animator), typeof(AudioSource), typeof(CapsuleCollider));
        family.GetComponent<HitterZombie>().isFamily = true;
        // The family member's own capsule is a trigger; its Body child carries the solid box
        // collider.
        family.GetComponent<CapsuleCollider>().isTrigger = true;
        Make("Body", family, typeof(BoxCollider));
        Engine.Prefab(family);

        GameObject zombie = Make("Zombie", null, typeof(Zombie), typeof(NavMeshAgent), typeof(AudioSource), typeof(CapsuleCollider));
        Zombie zombieScript = zombie.GetComponent<Zombie>();
        zombieScript.walkSpeed = 1;
        zombieScript.RunSpeed = 3;
        zombieScript.speedWithAnimation = 1;
        foreach (string range in new[] { "ZombieAttack", "ZombieChase" })
        {
            // Both range children are trigger capsules with their own PlayerDetection, one for
            // attacking and one for chasing.
            Make(range, zombie, typeof(CapsuleCollider), typeof(PlayerDetection)).GetComponent<CapsuleCollider>().isTrigger = true;
        }
        // The Model child's box collider starts disabled.
        Make("Model", zombie, typeof(Animator), typeof(ZombieHead), typeof(AudioSource), typeof(BoxCollider)).GetComponent<BoxCollider>().enabled = false;
        Engine.Prefab(zombie);

        GameObject wander = Make("WanderPoints", null);
        for (int i = 0; i < 8; i++)
        {
            // Point i lies at radius 20 + 5i and angle 45i degrees. So Wander0 is at (20, 0, 0),
            // Wander2 at about (0, 0, 30), and the eight points spiral out to radius 55.
            Point("Wander" + i, wander, (20 + 5 * i) * (float)System.Math.Cos(i * System.Math.PI / 4), (20 + 5 * i) * (float)System.Math.Sin(i * System.Math.PI / 4));
        }
        GameObject stack = Make("StackPoints", null);
        // The stack points sit two units around the origin.
        Point("Stack0", stack, 2, 0);
        Point("Stack1", stack, -2, 0);
        Point("Stack2", stack, 0, -2);
        GameObject hitter = Make("HitterZombie", null, typeof(HitterZombie), typeof(Animator), typeof(CapsuleCollider));
        hitter.transform.position = new Vector3(0, 0, 15);
        Make("Body", hitter, typeof(BoxCollider));

        levelManager manager = Make("LevelManager", null, typeof(levelManager)).GetComponent<levelManager>();
        manager.healthDecreseRatePerSec = 1;
        // At most four zombies, all from the one zombie object in the zombies array.
        manager.maxZombies = 4;
        manager.charactorForFind = family;
        manager.charactorSpawnPointParent = spawns;
        manager.zombies = new[] { zombie };
        manager.zombieWanderPoints = Children(wander);
        manager.stacPoints = Children(stack);
        manager.player = player;
        manager.playerWeapons = weapons;
        manager.blood = Make("Blood", null);
        manager.blood.SetActive(false);
        manager.playerHealth = Ui("PlayerHealth", null).GetComponent<Image>();
        manager.memberHealth = Ui("MemberHealth", null).GetComponent<Image>();
        manager.weaponImage = Ui("WeaponImage", null).GetComponent<Image>();
        manager.WeaponImages = Sprites("Weapon", 2, 7);
        // The weapon image starts on the first sprite, Weapon2.
        manager.weaponImage.sprite = manager.WeaponImages[0];
        Ui("WeaponLeft", null, manager.LeftButtonClick);
        Ui("WeaponRight", null, manager.RightButtonClick);
        // Each video button passes its index, 0 for health, 1 for the family member and 2 for
        // ammo, and the lambdas capture this scene's manager.
        manager.videoButtons = new[]
        {
            Ui("VideoHealth", null, () => manager.PlayRewardedVideo(0)),
            Ui("VideoMember", null, () => manager.PlayRewardedVideo(1)),
            Ui("VideoAmmo", null, () => manager.PlayRewardedVideo(2))
        };
        manager.ammoShow = Ui("AmmoShow", null);
        manager.ammoBuletLeft = Ui("AmmoLeft", null);
        Ui("PauseButton", null, manager.PauseBtnClick);
        GameObject ok = Ui("OkButton", null, manager.ResumeBtnClick);
        // This listener is added after ResumeBtnClick, so a click resumes the game first and then
        // hides the button.
        ok.GetComponent<Button>().onClick.AddListener(() => ok.SetActive(false));
        manager.okButtonInMissionPanel = ok;
        manager.GameOverPanel = Make("GameOverPanel", null, typeof(RectTransform));
        Ui("HomeButton", manager.GameOverPanel, manager.HomeButtonClick);
        Ui("RestartButton", manager.GameOverPanel, manager.RestartBtnClick);
        manager.MissionFail = Ui("MissionFail", null);
        manager.LevelCompletePanel = Make("LevelCompletePanel", null, typeof(RectTransform));
        manager.stars = new[] { Ui("Star1", manager.LevelCompletePanel), Ui("Star2", manager.LevelCompletePanel), Ui("Star3", manager.LevelCompletePanel) };
        Ui("HomeButton", manager.LevelCompletePanel, manager.HomeButtonClick);
        // The stars, the ok button and the panels are hidden only after all their children are
        // made, so none of them is listed until the manager shows it.
        foreach (GameObject hidden in manager.stars.Concat(new[] { ok, manager.GameOverPanel, manager.MissionFail, manager.LevelCompletePanel }))
        {
            hidden.SetActive(false);
        }
        manager.zAttack = new AudioClip { name = "zAttack" };
        manager.znormal = new[] { new AudioClip { name = "zNormal" } };
        manager.zDie = new AudioClip { name = "zDie" };
    }
}
