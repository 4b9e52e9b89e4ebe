// The host: does the Unity player's part for Bumper Battle. It builds the game's scene and prefabs in code
// (what the Unity scene and prefab files hold), loads the scene, steps the frame loop on simulated time,
// delivers taps, typing, presses and drags, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Host
{
    /// <summary>
    /// Set while BuildScene runs; Tap, Press and Drag do nothing while eventSystem is inactive in
    /// the hierarchy, and Show reads pickCar and victoryCamera to decide which extra lines to
    /// print.
    /// </summary>
    public GameObject eventSystem, pickCar, steering, hud, mainCamera, victoryCamera;

    // the iOS plug-in stand-in behind DllImport("__Internal")
    static Host()
    {
        // Runs once, before the first Host is made and so before stub_setCountryCode is called;
        // each of the two assemblies gets a resolver that loads libiosplugin.so from the program's
        // directory for the name __Internal, and any other name returns IntPtr.Zero so the
        // runtime's default lookup applies.
        foreach (var assembly in new[] { typeof(IOSLibraryBridge).Assembly, typeof(Host).Assembly })
        {
            NativeLibrary.SetDllImportResolver(assembly, (name, _, _) => name == "__Internal" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libiosplugin.so")) : IntPtr.Zero);
        }
    }

    [DllImport("__Internal")]
    static extern void stub_setCountryCode(int code);

    public Host(string prefsPath = "bumperbattle.prefs", int seed = 1, string countryCode = "1")
    {
        // countryCode must parse as an int or int.Parse throws; the same string also goes to
        // AndroidJavaObject below, so both native paths see one country.
        stub_setCountryCode(int.Parse(countryCode));
        Engine.Reset();
        PlayerPrefs.path = prefsPath;
        PlayerPrefs.Reload();
        UnityEngine.Random.InitState(seed);
        AndroidJavaObject.countryCode = countryCode;
        // Engine.building is raised only while BuildScene makes objects, and it is cleared before
        // anything is loaded.
        Engine.building = true;
        var scene = BuildScene();
        Engine.building = false;
        // Roots are loaded in the order BuildScene lists them and then awakened, and one frame is
        // stepped so the first command already sees a started scene.
        scene.ForEach(Engine.Load);
        Engine.Awaken();
        Step();
    }

    // one frame at FrameController's frame rate
    static float FrameTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);

    /// <summary>
    /// Each call advances the engine by one FrameTime, which follows targetFrameRate, or 1/30
    /// second while that is not positive.
    /// </summary>
    public void Step() => Engine.Step(FrameTime);

    public void Wait(float seconds)
    {
        // Steps whole frames until seconds is covered; the 1e-4 margin absorbs float rounding in
        // t, so at 30 frames a second Wait(1) takes 30 steps, not 31, and Wait(0) or a negative
        // time takes none. FrameTime is read again on each pass.
        for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
        {
            Step();
        }
    }

    /// <summary>
    /// Only writes PlayerPrefs to its file; nothing else is torn down.
    /// </summary>
    public void Quit() => PlayerPrefs.Save();

    // ---------- input ----------

    static IEnumerable<GameObject> TopFirst() => Engine.roots.AsEnumerable().Reverse().SelectMany(r => Engine.All(r));

    /// <summary>
    /// Searches the roots from the last in Engine.roots to the first and returns the first object
    /// with that name, active or not, so a name on a later root shadows the same name on an earlier
    /// one.
    /// </summary>
    public GameObject Find(string name) => TopFirst().FirstOrDefault(g => g.name == name);

    public bool Tap(string name)
    {
        // Checks the Button component's enabled flag, not whether its object is active; a disabled
        // button with that name is passed over in favour of a later enabled one.
        var button = TopFirst().Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.name == name && b.enabled);
        if (button == null || !eventSystem.activeInHierarchy)
        {
            return false;
        }
        // The click listeners are invoked directly, not through the event system, and one frame is
        // stepped so the effect is visible to the next Show.
        button.onClick.Invoke();
        Step();
        return true;
    }

    /// <summary>
    /// Sets the text only, with no event-system check and no frame step, and empty text clears the
    /// field; returns false when no input field with that name exists, active or not.
    /// </summary>
    public bool Type(string name, string text)
    {
        var field = TopFirst().Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.name == name);
        if (field != null)
        {
            field.text = text;
        }
        return field != null;
    }

    /// <summary>
    /// Walks from g up through its parents and returns the nearest component that implements T, so
    /// a press on a child reaches a handler on its page; null when no ancestor has one.
    /// </summary>
    static T Handler<T>(GameObject g) where T : class
    {
        for (var t = g.transform; t != null; t = t.parent)
        {
            var h = t.gameObject.GetComponent<T>();
            if (h != null)
            {
                return h;
            }
        }
        return null;
    }

    /// <summary>
    /// Both Press and Drag start at the middle of the screen, and the screen size is read each
    /// time.
    /// </summary>
    Vector2 Centre => new Vector2(Screen.width / 2f, Screen.height / 2f);

    public bool Press(string name)
    {
        var g = Find(name);
        var handler = g == null || !eventSystem.activeInHierarchy ? null : Handler<IPointerDownHandler>(g);
        // pointerEnter carries the named object even when the handler sits on one of its
        // ancestors.
        handler?.OnPointerDown(new PointerEventData { position = Centre, pointerEnter = g });
        // A frame is stepped even when nothing took the press, so every press command advances
        // time by one frame.
        Step();
        return handler != null;
    }

    // the topmost page that takes a touch at the point: a root with a raycast target, unless its filter lets it through;
    // a drag gives it drag events only (a press on the page itself is the press command)
    GameObject TouchTarget(Vector2 point)
    {
        // Only roots are candidates, from the last to the first, and only active ones with a
        // RectTransform, that is, UI pages; children of a page never become the target.
        foreach (var root in Engine.roots.AsEnumerable().Reverse().Where(r => r.activeSelf && r.transform is RectTransform))
        {
            var filter = root.GetComponent<ICanvasRaycastFilter>();
            // A root needs an Image, which Page adds when blocks is true, and its raycast filter,
            // if it has one, must accept the point; among the roots BuildScene returns, with HUD
            // and PickCarUI inactive, this leaves the PlayerEvent page.
            if (root.GetComponent<Image>() != null && (filter == null || filter.IsRaycastLocationValid(point, null)))
            {
                return root;
            }
        }
        return null;
    }

    public void Drag(float dx, float dy, int frames = 6)
    {
        var start = Centre;
        // The target is chosen once, at the start; with the event system inactive there is none,
        // but the touches below are still fed to Input.
        var target = eventSystem.activeInHierarchy ? TouchTarget(start) : null;
        var data = new PointerEventData { position = start, pointerEnter = target };
        // Each phase is mirrored in Input.touches, so code that polls touches sees the same drag
        // as the handlers do.
        Input.touches = new List<Touch> { new Touch { position = start, phase = TouchPhase.Began } };
        target?.GetComponent<IBeginDragHandler>()?.OnBeginDrag(data);
        Step();
        for (int i = 1; i <= frames; i++)
        {
            // Positions advance in equal steps to the full offset: drag 60 30 with the default 6
            // frames moves the point by (10, 5) each frame and ends at the centre plus (60, 30).
            data.position = start + new Vector2(dx, dy) * (i / (float)frames);
            Input.touches = new List<Touch> { new Touch { position = data.position, phase = TouchPhase.Moved } };
            // Drag events stop reaching the target once it becomes inactive, for example when its
            // page is hidden during the drag, while the touch keeps moving.
            if (target != null && target.activeInHierarchy)
            {
                target.GetComponent<IDragHandler>()?.OnDrag(data);
            }
            Step();
        }
        // The touch ends where the last move left it, which is the centre when frames is 0;
        // counting this step, a drag runs frames plus two frames in all.
        Input.touches = new List<Touch> { new Touch { position = data.position, phase = TouchPhase.Ended } };
        if (target != null && target.activeInHierarchy)
        {
            target.GetComponent<IEndDragHandler>()?.OnEndDrag(data);
        }
        Step();
        // Touches are cleared after the last frame, so later steps see no finger down.
        Input.touches.Clear();
    }

    // ---------- the screen ----------

    public CarsController Cars => Engine.All().Select(g => g.GetComponent<CarsController>()).FirstOrDefault(c => c != null);

    public string Show()
    {
        // Reads GameManager.Instance and SaveManager.Instance with no null check, so both must be
        // set before Show is called.
        var gm = GameManager.Instance;
        var s = new StringBuilder();
        s.AppendLine($"state {gm.gameState}, mode {gm.gameMode}; coins {SaveManager.Instance.coinCount}, level {SaveManager.Instance.playerLevel}, kills {SaveManager.Instance.killCount}, login {SaveManager.Instance.loginTime}");
        // One line per active UI root in Engine.roots order, the reverse of TopFirst, listing what
        // Describe reports for its components, two spaces apart.
        foreach (var page in Engine.roots.Where(r => r.activeSelf && r.transform is RectTransform))
        {
            var items = Engine.All(page).SelectMany(g => g.GetComponents<Component>()).Select(Describe).Where(d => d != null);
            s.AppendLine($"[{page.name}] " + string.Join("  ", items));
        }
        if (pickCar.activeSelf)
        {
            var content = pickCar.transform.Find("CarContent");
            // Children of CarContent are listed in order, with the (Clone) suffix stripped from
            // instantiated names.
            s.AppendLine("  carousel: " + string.Join(" ", Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name.Replace("(Clone)", ""))));
        }
        var cars = Cars;
        if (cars != null)
        {
            foreach (var g in cars.cars.Where(g => g != null))
            {
                var car = g.GetComponent<Car>();
                var info = car.carInfoItem;
                // The player car shows as YOU; every other car shows its CarInfoItem name, which
                // prints empty when the car has no info item.
                string who = g == cars.playerCar ? "YOU" : info?.Name;
                // An inactive car is waiting, an active car for which GetWillDie is true is dying,
                // and any other car is alive.
                string state = !g.activeSelf ? "waiting" : car.GetWillDie() ? "dying" : "alive";
                var p = g.transform.position;
                s.AppendLine($"  car {who} flag {info?.Country} at ({p.x:0.0}, {p.y:0.0}, {p.z:0.0}) heading {g.transform.eulerAngles.y:0} scale {g.transform.localScale.x:0.00} model {car.carModelID} {state} kills {info?.killed}");
            }
            s.AppendLine($"  map scale {cars.mapBox.transform.localScale.x:0.0}; lives {gm.PlayerLeftLife()}, time {gm.leftTime}");
            // Shark and Frog/FrogModel are found by path under the CarsController's own transform.
            var shark = cars.transform.Find("Shark").position;
            s.AppendLine($"  shark at ({shark.x:0.0}, {shark.z:0.0}); frog played {cars.transform.Find("Frog/FrogModel").GetComponent<Animator>().plays} times");
        }
        // Camera.main is the object given the MainCamera tag in BuildScene; the victory note is
        // added only while victoryCamera is active.
        var cam = Camera.main.transform;
        s.Append($"  camera at {cam.position} pitch {cam.eulerAngles.x:0}" + (victoryCamera.activeSelf ? "; victory camera on" : ""));
        return s.ToString();
    }

    static string Describe(Component c)
    {
        switch (c)
        {
            // A button prints as <name>, with off added when its Button component is disabled.
            case Button b: return $"<{b.name}{(b.enabled ? "" : " off")}>";
            case InputField f: return $"{f.name}=[{f.text}]";
            // Only images whose sprite name starts with UI/Guoqi/ are listed, with that
            // nine-character prefix dropped, so sprite UI/Guoqi/44 prints as flag 44.
            case Image i when i.sprite != null && i.sprite.name.StartsWith("UI/Guoqi/"): return "flag " + i.sprite.name.Substring(9);
            // Text on a button's object is left out because the button entry already names it;
            // newlines become spaces, and a star marks text whose green channel is below 1.
            case Text t when t.GetComponent<Button>() == null && !string.IsNullOrEmpty(t.text): return $"{t.name}: {t.text.Replace("\n", " ")}{(t.color.g < 1 ? "*" : "")}";
            // Every other component gives null, which Show filters out.
            default: return null;
        }
    }

    // ---------- the scene and the prefabs ----------

    static GameObject Node(string name, GameObject parent = null, bool ui = false, bool active = true)
    {
        // A UI node is created with a RectTransform, which is what makes a root count as a page in
        // Show and in TouchTarget.
        var g = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null)
        {
            g.transform.parent = parent.transform;
        }
        // Activity is set after parenting, so an inactive node hides everything built under it
        // later.
        g.SetActive(active);
        return g;
    }

    static GameObject At(GameObject g, float x, float y, float z, float scale = 1)
    {
        // Sets the local position and a uniform scale and returns g, so calls can be chained
        // around Node.
        g.transform.localPosition = new Vector3(x, y, z);
        g.transform.localScale = Vector3.one * scale;
        return g;
    }

    static GameObject Label(string name, GameObject parent, string text = "")
    {
        var g = Node(name, parent, true);
        g.AddComponent<Text>().text = text;
        return g;
    }

    static GameObject Btn(string name, GameObject parent, UnityAction action)
    {
        var g = Node(name, parent, true);
        // Every button gets an Image as well as its Button.
        g.AddComponent<Image>();
        var b = g.AddComponent<Button>();
        // A null action leaves the button with no listener, so tapping it only steps a frame.
        if (action != null)
        {
            b.onClick.AddListener(action);
        }
        return g;
    }

    static T Page<T>(string name, bool blocks = false) where T : Component
    {
        var g = Node(name, null, true);
        // blocks adds an Image to the root, which is what lets TouchTarget pick the page for
        // drags.
        if (blocks)
        {
            g.AddComponent<Image>();
        }
        // Node has already made the RectTransform, so asking for that type returns the existing
        // one instead of adding a second.
        return typeof(T) == typeof(RectTransform) ? g.GetComponent<T>() : g.AddComponent<T>();
    }

    static Sprite Blank(string path)
    {
        var s = new Sprite(path);
        // Registers the sprite with Resources under its full path and returns it.
        Resources.Register(path, s);
        return s;
    }

    static GameObject Effect(string name)
    {
        var g = Node(name);
        // An effect is a root object with a child named bo that holds the ParticleSystem.
        Node("bo", g).AddComponent<ParticleSystem>();
        return g;
    }

    List<GameObject> BuildScene()
    {
        // Flag sprites cover every car-info country plus the phone's own code; Distinct keeps a
        // code that is already in the list, such as the default 1, from being registered twice.
        foreach (var code in CarInfoCodes().Append(int.Parse(AndroidJavaObject.countryCode)).Distinct())
        {
            Blank("UI/Guoqi/" + code);
        }
        foreach (var path in new[] { "round_bg1", "round_bg2", "jinbi", "play_icon", "common_btn_nor", "common_btn_dis" })
        {
            Blank("UI/Common/" + path);
        }
        for (int i = 1; i <= 7; i++)
        {
            Blank("UI/Wating/ranklevel_" + i);
        }
        // Twenty-three car models, each registered twice: a driving model with a body and four
        // wheels, and a podium model whose Car_Glow starts inactive.
        for (int i = 1; i <= 23; i++)
        {
            var model = Node("GTACar_q" + i);
            Node("Box001", model);
            for (int w = 1; w <= 4; w++)
            {
                // Wheels 1 and 2 sit at x 0.8 and wheels 3 and 4 at x -0.8; odd wheels sit at z 1
                // and even ones at z -1, so wheel 2 is at (0.8, 0.3, -1).
                At(Node("Car_Wheel_" + w, model), w <= 2 ? 0.8f : -0.8f, 0.3f, w % 2 == 0 ? -1 : 1);
            }
            Resources.Register("Prefab/Game/CarModel/GTACar_q" + i, model);
            var podium = Node("CarModel_" + i);
            Node("Car_Glow", Node("Car_body", podium), false, false);
            Node("Car_Eyes", podium);
            Node("Car_Tail", podium);
            Resources.Register("Prefab/Game/CarModel_" + i, podium);
        }
        // These templates are made as roots and registered, but they are not in the list the
        // constructor passes to Engine.Load.
        Resources.Register("Prefab/Game/ReviveRange", Node("ReviveRange"));
        BuildArenaPrefabs();

        mainCamera = Node("Main Camera");
        // The MainCamera tag is what lets Camera.main find this object in Show.
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        // The victory camera starts inactive and is handed to GameManager as victoryCm.
        victoryCamera = Node("VictoryCamera", null, false, false);
        victoryCamera.AddComponent<Camera>();

        var save = Node("SaveManager").AddComponent<SaveManager>();
        var gm = Node("GameManager").AddComponent<GameManager>();
        gm.victoryCm = victoryCamera;
        gm.levelScenes = new[] { BuildLevel("Level1", 24, 6, 6), BuildLevel("Level2", 36, 9, 8) };
        BuildCars(gm);

        eventSystem = Node("EventSystem");
        var ui = Node("UIManager").AddComponent<UIManager>();
        BuildPages(ui);
        var debug = BuildDebugPanel();
        var frame = Node("FrameController");
        frame.AddComponent<FrameController>();
        // The constructor loads exactly these roots, in this order; every other page is a prefab
        // held by UIManager or registered with Resources.
        return new List<GameObject> { mainCamera, victoryCamera, save.gameObject, gm.gameObject, eventSystem, ui.gameObject, steering, pickCar, hud, debug, frame };
    }

    static IEnumerable<int> CarInfoCodes()
    {
        // LoadJson parses the built-in table only once, so this call also leaves CarInfoItem.items
        // filled for the game.
        CarInfoItem.LoadJson();
        return CarInfoItem.items.Select(i => i.Country);
    }

    GameObject BuildLevel(string name, float mapSize, float oceanScale, int aiCount)
    {
        var level = Node(name);
        var ai = Node("AiCars", level);
        for (int i = 0; i < aiCount; i++)
        {
            // Spawn points sit at equal angles on a circle of radius mapSize/3; in Level1, with a
            // 24-unit map and 6 cars, AiCar0 is at (0, 0, 8) and AiCar1 at about (6.9, 0, 4).
            float a = i * Mathf.PI * 2 / aiCount;
            At(Node("AiCar" + i, ai), Mathf.Sin(a) * mapSize / 3, 0, Mathf.Cos(a) * mapSize / 3);
        }
        At(Node("PlayerTemp", level), 0, 0, -1);
        var map = Node("Map", level);
        map.tag = "Map";
        // The scale sets the map's size, and lowering the box centre by half a unit puts the top
        // of a unit box at local y 0; this is the collider that LocalNavMeshBuilder on the same
        // object collects.
        map.transform.localScale = new Vector3(mapSize, 1, mapSize);
        var box = map.AddComponent<BoxCollider>();
        box.center = new Vector3(0, -0.5f, 0);
        map.AddComponent<LocalNavMeshBuilder>();
        var ocean = Node("Ocean", level);
        ocean.transform.localScale = new Vector3(oceanScale, 1, oceanScale);
        // The OceanDie trigger sits 6 units below the ocean and is 20 by 20 before the ocean's
        // scale, so Level1's trigger covers 120 by 120.
        var die = At(Node("OceanDie", ocean), 0, -6, 0);
        die.tag = "OceanDie";
        var dieBox = die.AddComponent<BoxCollider>();
        dieBox.isTrigger = true;
        dieBox.size = new Vector3(20, 1, 20);
        var shark = Node("Shark", level).AddComponent<SharkController>();
        shark.tailPrefab = Node("SharkTail");
        // The frog stands 2 units past the map's edge on x, which is x 14 in Level1.
        var frog = At(Node("Frog", level), mapSize / 2 + 2, 0, 0).AddComponent<FrogAnimation>();
        frog.forgObj = Node("FrogModel", frog.gameObject);
        frog.forgObj.AddComponent<Animator>();
        frog.dropPrefab = Effect("Drop");
        return level;
    }

    void BuildCars(GameManager gm)
    {
        // Both kinds of car share one body prefab: a capsule 4 long along z (direction 2) with
        // radius 1, raised by 1, plus an exit trigger box and an inactive crown.
        var body = Node("CarBody");
        var capsule = Node("Body", Node("Collider", body)).AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 1;
        capsule.height = 4;
        capsule.direction = 2;
        var exit = Node("Exit", body);
        exit.AddComponent<CarExit>();
        var exitBox = exit.AddComponent<BoxCollider>();
        exitBox.isTrigger = true;
        exitBox.size = new Vector3(2, 1, 3);
        Node("Car_Crown", body, false, false);

        GameObject Car<T>(string name, out T car) where T : Car
        {
            // Cars are built at half scale, tagged Car, with a Rigidbody drag of 2.
            var g = At(Node(name), 0, 0, 0, 0.5f);
            g.tag = "Car";
            g.AddComponent<Rigidbody>().drag = 2;
            car = g.AddComponent<T>();
            car.carPrefab = body;
            car.collisionPrefab = Effect("Collision");
            // Five effect fields point at one shared Effect object.
            car.diePrefab = car.dieMagmaPrefab = car.lightPrefab = car.winPrefab = car.acceleratePrefab = Effect("Effect");
            car.tailPrefab = Effect("Tail");
            car.revivePrefab = Effect("Revive");
            return g;
        }

        var aiCar = Car<AICar>("AICar", out var ai);
        // Only the AI car gets a NavMeshAgent; its name and country objects sit under an Info
        // child.
        aiCar.AddComponent<UnityEngine.AI.NavMeshAgent>();
        ai.infoGameObject = Node("Info", aiCar);
        ai.nameGameObject = Node("Name", ai.infoGameObject);
        ai.nameGameObject.AddComponent<TextMesh>();
        ai.conutryGameObject = Node("Country", ai.infoGameObject);
        ai.conutryGameObject.AddComponent<SpriteRenderer>();
        gm.aiCarPrefab = aiCar;

        var playerCar = Car<PlayerCar>("PlayerCar", out var player);
        // The kill tip starts inactive.
        player.killTipGameObject = Node("KillTip", playerCar, false, false);
        player.killTipGameObject.AddComponent<TextMesh>();
        player.arrowObj = Node("Arrow", playerCar);
        gm.playerCarPrefab = playerCar;
    }

    void BuildPages(UIManager ui)
    {
        // Pages built here with blocks true (score, arena score, result, arena result, steering,
        // picker and HUD) carry an Image; the waiting, readying, victory and settings pages do
        // not, so drags pass through them.
        var waiting = Page<WaitingUI>("WaitingUI");
        Btn("play", waiting.gameObject, waiting.PlayAction);
        Btn("pick", waiting.gameObject, waiting.PickCarAction);
        Btn("arena", waiting.gameObject, waiting.ArenaAction);
        ui.waitingPrefab = waiting.gameObject;

        var readying = Page<ReadyingUI>("ReadyingUI");
        readying.textObj = Label("Ready", readying.gameObject);
        readying.textObj.AddComponent<Outline>();
        readying.bottomPannel = Node("Bottom", readying.gameObject, true).transform;
        ui.readyingPrefab = readying.gameObject;

        var victory = Page<RectTransform>("VictoryUI");
        Label("Title", victory.gameObject, "Victory!");
        ui.victoryPrefab = victory.gameObject;
        ui.settingPrefab = Page<RectTransform>("SettingUI").gameObject;

        var score = Page<ScoreUI>("ScoreUI", true);
        score.gameObject.AddComponent<TouchIgnore>();
        score.scoreGameObject = Label("Kill", score.gameObject);
        score.lifeGameBoxObject = Node("LifeBox", score.gameObject, true);
        score.lifeGameObject = Label("Life", score.lifeGameBoxObject);
        score.timeStringObject = Node("TimeBox", score.gameObject, true);
        score.timeObject = Label("Time", score.timeStringObject);
        ui.scorePrefab = score.gameObject;

        var arenaScore = Page<ArenaScoreUI>("ArenaScoreUI", true);
        arenaScore.gameObject.AddComponent<TouchIgnore>();
        arenaScore.timeObj = Label("Time", arenaScore.gameObject);
        arenaScore.lifeObj = Label("Life", arenaScore.gameObject);
        GameObject Row(string name)
        {
            var row = Node(name, arenaScore.gameObject, true);
            row.AddComponent<Image>();
            Label("Name", row);
            Label("Kill", row);
            return row;
        }
        arenaScore.top1Obj = Row("Top1");
        arenaScore.top2Obj = Row("Top2");
        arenaScore.top3Obj = Row("Top3");
        arenaScore.topSelfObj = Row("TopSelf");
        ui.arenaScorePrefab = arenaScore.gameObject;

        var result = Page<ResultUI>("ResultUI", true);
        result.rankText = Label("Rank", result.gameObject);
        result.killText = Label("Kills", result.gameObject);
        result.killerText = Label("Killer", result.gameObject);
        result.iconObj = Label("Coins", result.gameObject);
        result.scorePannel = Node("ScorePannel", result.gameObject, true);
        result.scrollContent = Node("Content", result.scorePannel, true);
        result.bottomPannel = Node("Bottom", result.gameObject, true).transform;
        // The continue and video buttons sit inside the bottom panel that ResultUI holds.
        result.continueBtn = Btn("continue", result.bottomPannel.gameObject, result.ContinueAction);
        result.rewardAdBtn = Btn("video", result.bottomPannel.gameObject, result.RewardAction);
        ui.resultPrefab = result.gameObject;

        var arenaResult = Page<ArenaResult>("ArenaResult", true);
        arenaResult.pannelObj = Node("Pannel", arenaResult.gameObject, true);
        arenaResult.scrollContent = Node("Content", arenaResult.pannelObj, true);
        arenaResult.scrollContent.AddComponent<GridLayoutGroup>();
        arenaResult.killerObj = Label("Killer", arenaResult.pannelObj);
        arenaResult.iconObj = Label("Coins", arenaResult.pannelObj);
        arenaResult.continueBtn = Btn("continue", arenaResult.pannelObj, arenaResult.ContinueAction);
        arenaResult.rewardAdBtn = Btn("video", arenaResult.pannelObj, arenaResult.RewardAction);
        ui.arenaResultPrefab = arenaResult.gameObject;

        // The PlayerEvent page is kept in steering and is a scene root rather than a prefab.
        steering = Page<PlayerEvent>("PlayerEvent", true).gameObject;
        ui.playerEventObj = steering;

        var pick = Page<PickCarUI>("PickCarUI", true);
        // The car picker and the HUD are scene roots that start inactive; Show prints the carousel
        // only while the picker is active.
        pick.gameObject.SetActive(false);
        pick.carContentObj = Node("CarContent", pick.gameObject, true);
        pick.unlockObj = Btn("unlock", pick.gameObject, pick.UnlockAction);
        pick.unlockIconObj = Node("UnlockIcon", pick.unlockObj, true);
        pick.unlockIconObj.AddComponent<Image>();
        pick.unlockTextObj = Label("UnlockText", pick.unlockObj);
        pick.leftBtnObj = Btn("left", pick.gameObject, pick.LeftAction);
        pick.rightBtnObj = Btn("right", pick.gameObject, pick.RightAction);
        pick.playerCoinObj = Label("Coins", pick.gameObject);
        pick.detailObj = Label("Detail", pick.gameObject);
        pickCar = pick.gameObject;
        ui.pickCarObj = pickCar;

        var hudUI = Page<HUDUI>("HUD", true);
        hudUI.gameObject.SetActive(false);
        // The HUD holds the event system object itself.
        hudUI.eventsystem = eventSystem;
        hudUI.progressObj = Node("Progress", hudUI.gameObject, true);
        hudUI.waitingObj = Label("Loading", hudUI.gameObject, "Loading...");
        hudUI.successObj = Label("Success", hudUI.gameObject, "Success");
        hudUI.failObj = Label("Fail", hudUI.gameObject, "Fail");
        hudUI.alertObj = Node("Alert", hudUI.gameObject, true);
        hudUI.alertContentObj = Label("AlertText", hudUI.alertObj);
        Btn("ok", hudUI.alertObj, hudUI.AlertOKAction);
        hud = hudUI.gameObject;
        ui.hud = hud;
    }

    /// <summary>
    /// The arena list, reward-ad dialog, revive timer and report row are built as templates and
    /// registered under Prefab/UI paths.
    /// </summary>
    static void BuildArenaPrefabs()
    {
        var list = Page<ArenaListUI>("ArenaList", true);
        Btn("timelimit", list.gameObject, list.ArenaTimeLimitAction);
        Btn("close", list.gameObject, list.ArenaCloseAction);
        Resources.Register("Prefab/UI/ArenaList", list.gameObject);

        var reward = Page<RewardADUI>("RewardAD", true);
        reward.watchBtn = Btn("watch", reward.gameObject, reward.WatchAction);
        Btn("no", reward.gameObject, reward.NoAction);
        Btn("close", reward.gameObject, reward.CloseAction);
        Resources.Register("Prefab/UI/RewardAD", reward.gameObject);

        var revive = Page<ReviveTimeUI>("ReviveTime");
        revive.timeObj = Label("Time", revive.gameObject);
        revive.killerObj = Label("Killer", revive.gameObject);
        Resources.Register("Prefab/UI/ReviveTime", revive.gameObject);

        // A report row holds a background Image, a country Image, rank, name and kill labels, and
        // a Bg node.
        var item = Node("ReportItem", null, true);
        item.AddComponent<Image>();
        Node("Country", item, true).AddComponent<Image>();
        Label("Rank", item);
        Label("Name", item);
        Label("Killed", item);
        Node("Bg", item, true);
        Resources.Register("Prefab/UI/Item/ReportItem", item);
    }

    static GameObject BuildDebugPanel()
    {
        // The debug page has no Image, so TouchTarget never picks it; its Items group starts
        // inactive.
        var debug = Page<DebugGMUI>("DebugGM");
        var items = Node("Items", debug.gameObject, true, false);
        debug.itemsObj = items;
        Btn("debug", debug.gameObject, debug.OpenDebug);
        debug.levelTipObj = Label("LevelTip", items);
        // Each field is an InputField with the given name plus a button named with ok appended,
        // wired to the apply action, so setting coins takes type coins 500 followed by tap
        // coinsok.
        GameObject Field(string name, UnityAction apply)
        {
            var g = Node(name, items, true);
            g.AddComponent<InputField>();
            Btn(name + "ok", items, apply);
            return g;
        }
        debug.levelObj = Field("map", debug.LevelChangeAction);
        debug.playerLevelObj = Field("level", debug.PlayerLevelChangeAction);
        debug.coinObj = Field("coins", debug.PlayerCoinAction);
        debug.proxyObj = Field("proxy", debug.SetProxyAddress);
        // removead is a plain UI node with no Button.
        debug.removeAdBtn = Node("removead", items, true);
        Btn("delete", items, debug.DeleteAllData);
        Btn("victory", items, debug.VictoryAction);
        return debug.gameObject;
    }
}
