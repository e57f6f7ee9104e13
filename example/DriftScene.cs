// The example player's scene: what Unity's scene file holds for the game, built in code, and the
// host's part: the frame loop and the pointer and button input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Generator;
using FluffyUnderware.Curvy.Generator.Modules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DriftScene
{
    /// <summary>
    /// Created by the field initializer, so it is made after Engine.NewScene in Build; Find, Show
    /// and the paths that Show prints all search only beneath it.
    /// </summary>
    public GameObject root = new GameObject("scene");
    public GameMgr game;
    public CarMgr car;
    public DriftAreaMgr areas;
    public PanelMain main;
    public PanelGameing hud;
    public PanelGameOver over;
    public PanelShop shop;

    /// <summary>Builds the scene, activates it and runs its first frames.</summary>
    public static DriftScene Build()
    {
        Engine.NewScene();
        var s = new DriftScene();
        var root = s.root;
        // The root stays inactive while it is wired, because in Unity a component on an inactive
        // object gets no Awake, OnEnable or Start until the object is activated. That way none of
        // them runs before every field below is set.
        root.SetActive(false);

        var gameGo = Child(root, "game");
        s.game = gameGo.AddComponent<GameMgr>();
        for (int i = 0; i < 10; i++) gameGo.AddComponent<AudioSource>();
        var game = s.game;
        game.AudioStep = new[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f };
        Add<Schedule>(root, "schedule");

        game.roadA = Generator(root, "roadA", game);
        game.roadB = Generator(root, "roadB", game);
        s.areas = Add<DriftAreaMgr>(root, "areas");
        // The drift areas read their own generator. Passing null leaves its refreshes unreported
        // to GameMgr, unlike roadA and roadB.
        s.areas.inputSplinePath = Generator(s.areas.gameObject, "areaRoad", null);
        s.areas.curvyGenerator = s.areas.inputSplinePath.Generator;

        // Every road leads on where GameMgr.Start connects it: A roads end at (0, 0, 100) heading
        // north, where jump AB starts; B roads run back south from jump AB's end to jump BA's start.
        var paths = Child(root, "paths");
        // A lead of 100 puts a straight from (0, 0, -100) before the bends and shifts every region
        // by 100, so the start road's first drift area runs from 112 to 130.
        game.startPathList = new[] { Road(paths, "start", 0, 0, 1, 1, 100) };
        // A2 has side -1, so its bends go to x = 20 instead of -20. Both A roads end at (0, 0,
        // 100).
        game.pathAList = new[] { Road(paths, "A1", 0, 0, 1, 1, 0), Road(paths, "A2", 0, 0, 1, -1, 0) };
        // Heading -1 runs these roads from (60, 0, 120) down to (60, 0, 20). B1 bends out to x =
        // 60 + 20 = 80 and B2 to x = 60 - 20 = 40.
        game.pathBList = new[] { Road(paths, "B1", 60, 120, -1, 1, 0), Road(paths, "B2", 60, 120, -1, -1, 0) };
        game.pathJumpAB = Spline(paths, "jumpAB", new Vector3(0, 0, 100), new Vector3(60, 0, 120));
        game.pathJumpBA = Spline(paths, "jumpBA", new Vector3(60, 0, 20), new Vector3(0, 0, 0));
        // The wait loop is a 40 by 40 square at x 200 to 240, apart from the roads; Closed joins
        // its last point back to the first.
        game.pathWait = Spline(paths, "wait", new Vector3(200, 0, 0), new Vector3(240, 0, 0), new Vector3(240, 0, 40), new Vector3(200, 0, 40));
        game.pathWait.Closed = true;
        var evnirment = Child(root, "evnirment");
        game.roadWait = Child(evnirment, "roadWait");

        // Fill runs before cars is set. An array field matches none of Fill's cases, so cars is
        // left for the next line, while the shadow and effect objects are created here.
        var car = s.car = Fill(Add<CarMgr>(root, "car"));
        car.cars = new[] { Child(car.gameObject, "model0"), Child(car.gameObject, "model1"), Child(car.gameObject, "model2") };
        car.waitSpeed = 5;
        car.runSpeed = 20;
        car.comboSpeed = 2;
        car.turnAngle = 30;
        // The effects start hidden; CarMgr.Replay turns one off and on again to show it.
        foreach (var go in new[] { car.UIShadow, car.effectLine, car.effectSpeed, car.effectFly, car.effectLand }) go.SetActive(false);
        // Reaching a control point calls GameMgr.ConnectToNext.
        car.OnControlPointReached.AddListener(game.ConnectToNext);
        // One CarMgr serves both the drift areas and the game.
        s.areas.carController = game.carController = car;
        game.roadEffectArea = s.areas;

        var canvasGo = Child(root, "canvas");
        var canvas = canvasGo.AddComponent<Canvas>();
        canvas.worldCamera = Add<Camera>(canvasGo, "camera");

        var main = game.panelMain = s.main = Add<PanelMain>(canvasGo, "main");
        main.gameMgr = game;
        main.soundOn = Art(main.gameObject, "soundOn");
        main.soundOff = Art(main.gameObject, "soundOff");
        main.sound3 = Art(main.gameObject, "sound3");
        // The sound button's own object also carries the Image stored in main.sound.
        main.sound = Button(main.gameObject, "btn_sound", main.ChangeSoundStat).gameObject.AddComponent<Image>();
        Button(main.gameObject, "btn_start", game.StartGame);
        // Fill comes after the explicit wiring, so it only adds children for fields that are still
        // null.
        Fill(main);

        var hud = game.panelGameing = s.hud = Add<PanelGameing>(canvasGo, "hud");
        hud.lifeNode = Add<Image>(hud.gameObject, "lifeNode").transform;
        hud.num_life = Add<Text>(hud.lifeNode.gameObject, "num_life");
        hud.comboEffect = new[] { Child(hud.gameObject, "comboEffect1"), Child(hud.gameObject, "comboEffect2"), Child(hud.gameObject, "comboEffect3") };
        hud.touchImg = Add<Image>(hud.gameObject, "touchImg");
        // Down and Up reach these entries through the EventTrigger, which implements the pointer
        // interfaces that Send looks for.
        Trigger(hud.touchImg.gameObject, EventTriggerType.PointerDown, s.areas.OnTouchDown);
        Trigger(hud.touchImg.gameObject, EventTriggerType.PointerUp, s.areas.OnTouchUp);
        hud.txt_toosoon = Banner(hud.gameObject, "txt_toosoon", "TOO SOON");
        hud.txt_toolate = Banner(hud.gameObject, "txt_toolate", "TOO LATE");
        hud.txt_miss = Banner(hud.gameObject, "txt_miss", "MISS");
        hud.txt_combolsot = Banner(hud.gameObject, "txt_combolsot", "COMBO LOST");
        hud.txt_combo = Banner(hud.gameObject, "txt_combo", "COMBO");
        hud.txt_perfect = Banner(hud.gameObject, "txt_perfect", "PERFECT");
        Fill(hud);

        var over = game.panelGameOver = s.over = Add<PanelGameOver>(canvasGo, "over");
        over.gameMgr = game;
        over.title = Banner(over.gameObject, "title", "GAME OVER");
        over.timeNode = Child(over.gameObject, "timeNode");
        over.c = Add<Image>(over.timeNode, "c");
        over.time = Add<Text>(over.timeNode, "time");
        Button(over.timeNode, "btn_revive", over.ShowAds);
        over.coinNode = Child(over.gameObject, "coinNode");
        over.coinTxt = Add<Text>(over.coinNode, "coinTxt");
        over.btn_restart = Button(over.gameObject, "btn_restart", game.StartGame).gameObject;
        // This button has no listener because Button skips a null action, yet Click still reports
        // the share button as pressed.
        over.btn_share = Button(over.gameObject, "btn_share", null).gameObject;
        Fill(over);

        var shop = game.panelShop = s.shop = Add<PanelShop>(canvasGo, "shop");
        // This button sits on the main panel but is made only now, since building the delegate
        // shop.Open needs the shop to exist; a method group on a null instance throws.
        Button(main.gameObject, "btn_shop", shop.Open);
        Button(shop.gameObject, "btn_close", shop.Close);
        shop.canvas = canvas;
        shop.gameMgr = game;
        shop.carMgr = car;
        shop.evnirment = evnirment;
        shop.btn_coin = Button(shop.gameObject, "btn_coin", shop.UnlockCarByCoin);
        shop.btn_coin_text = Add<Text>(shop.btn_coin.gameObject, "btn_coin_text");
        shop.btn_ads = Button(shop.gameObject, "btn_ads", shop.UnlockCarByAds);
        shop.btn_ads_text = Add<Text>(shop.btn_ads.gameObject, "btn_ads_text");
        var preview = Child(shop.gameObject, "preview");
        // The shop's preview takes pointer down and drag events, which the drag command sends
        // through this EventTrigger.
        Trigger(preview, EventTriggerType.PointerDown, shop.OnTouch);
        Trigger(preview, EventTriggerType.Drag, shop.OnDrag);

        var list = Child(shop.gameObject, "list");
        var scroll = list.AddComponent<ScrollRectCenter>();
        scroll.content = (RectTransform)Child(list, "content").transform;
        scroll.scrollRectCenterProxy.centerTransform = Child(list, "center").transform;
        // ScrollRectCenterProxy looks up ScrollRectCenter and ScrollRectController with
        // GetComponent on its own object, so the controller goes on the list beside
        // ScrollRectCenter.
        shop.scrollRectController = list.AddComponent<ScrollRectController>();
        for (int i = 0; i < 3; i++)
        {
            var item = Child(scroll.content.gameObject, "car" + i);
            // Items sit 300 apart along x, with car2 at 600; the proxy centres whichever item lies
            // nearest centerTransform.
            item.transform.localPosition = new Vector3(300 * i, 0, 0);
            var carItem = item.AddComponent<ScrollCarItem>();
            carItem.scrollRectController = shop.scrollRectController;
            item.AddComponent<AudioSource>();
            item.AddComponent<AudioSource>();
            item.AddComponent<Button>().onClick.AddListener(carItem.OnTouch);
            Child(item, "bg");
            Child(item, "lock");
            Add<Image>(item, "car");
        }
        Fill(shop);

        // Activating the root lets Unity run the pending Awake, OnEnable and Start calls.
        // Run(0.1f) then steps 6 frames of 1/60 s.
        root.SetActive(true);
        s.Run(0.1f);
        return s;
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    /// <summary>Gives each unset public UI field of the component a child object named after the field.</summary>
    static T Fill<T>(T component) where T : Component
    {
        foreach (var f in typeof(T).GetFields())
        {
            var type = f.FieldType;
            // This skips fields already set and any type outside the UnityEngine namespaces; a
            // null namespace counts as empty. GetFields without flags lists only public fields,
            // and only those of the declared type T.
            if (f.GetValue(component) != null || !(type.Namespace ?? "").StartsWith("UnityEngine")) continue;
            // Each new child is named after its field, so Find reaches it by that name.
            // UnityEngine types that are neither GameObject, Transform nor Component, such as
            // GameObject arrays, are left unset.
            if (type == typeof(GameObject)) f.SetValue(component, Child(component.gameObject, f.Name));
            else if (type == typeof(Transform)) f.SetValue(component, Child(component.gameObject, f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(type)) f.SetValue(component, Child(component.gameObject, f.Name).AddComponent(type));
        }
        return component;
    }

    /// <summary>Missing art: a blank sprite with a name.</summary>
    static SpriteRenderer Art(GameObject parent, string name)
    {
        var art = Add<SpriteRenderer>(parent, name);
        art.sprite = new Sprite { name = name };
        return art;
    }

    static GameObject Banner(GameObject parent, string name, string word)
    {
        var text = Add<Text>(parent, name);
        text.text = word;
        // The object is returned rather than the Text, since the panel fields wired here hold
        // GameObjects.
        return text.gameObject;
    }

    static Button Button(GameObject parent, string name, UnityAction onClick)
    {
        var button = Add<Button>(parent, name);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    static void Trigger(GameObject go, EventTriggerType id, UnityAction call)
    {
        // An existing EventTrigger is reused, so every entry for the object lives on one component
        // and each pointer event reaches that component once.
        var trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = id };
        // The pointer event data is dropped, because the actions take no arguments.
        entry.callback.AddListener(_ => call());
        trigger.triggers.Add(entry);
    }

    /// <summary>A road generator: the road mesh as its first child, then its input.</summary>
    static InputSplinePath Generator(GameObject parent, string name, GameMgr game)
    {
        var generator = Add<CurvyGenerator>(parent, name);
        // The mesh is made before the input so that it is the generator's first child.
        Child(generator.gameObject, "mesh");
        if (game != null) generator.OnRefresh.AddListener(game.OnRoadMeshRefush);
        return Add<InputSplinePath>(generator.gameObject, "input");
    }

    static CurvySpline Spline(GameObject parent, string name, params Vector3[] points)
    {
        var spline = Add<CurvySpline>(parent, name);
        // Control points are named cp0, cp1 and so on in order, and are placed relative to the
        // spline's own object.
        for (int i = 0; i < points.Length; i++)
            Add<CurvySplineSegment>(spline.gameObject, "cp" + i).transform.localPosition = points[i];
        return spline;
    }

    /// <summary>
    /// A run road, 100 long after its straight lead-in: a bend one way at 20, back at 48, the other
    /// way at 68 and back at 97. Its drift areas hold the first two bends, with two lines each, and
    /// a speed line lies past them. heading -1 turns the road round; side -1 mirrors its bends.
    /// </summary>
    static CurvySpline Road(GameObject parent, string name, float x, float z, float heading, float side, float lead)
    {
        // With heading and side both 1, the points run (0,0,0), (0,0,20), (-20,0,40), (-20,0,60),
        // (0,0,80), (0,0,100).
        float[] xs = { 0, 0, -20, -20, 0, 0 }, zs = { 0, 20, 40, 60, 80, 100 };
        // heading flips both axes but side flips only x. So heading -1 with side 1 gives heading
        // times side = -1, and -1 times -20 puts the bend at +20.
        var points = xs.Select((px, i) => new Vector3(x + heading * side * px, 0, z + heading * zs[i]));
        // The lead-in point goes behind the start, against the heading; a lead of 0 adds none.
        if (lead > 0) points = points.Prepend(new Vector3(x, 0, z - heading * lead));
        var road = Spline(parent, name, points.ToArray());
        // Offsets count from the road's start plus its lead. The lines at 20 and 26 lie in the
        // area 12 to 30, and those at 66 and 72 in 60 to 76, so DriftAreaMgr scores them as combo
        // lines. The line at 100 lies outside both areas and fires OnSpeed when the car passes it.
        road.gameObject.AddComponent<PathEffectArea>().cfgs = new List<PathEffectRegion>
        {
            new PathEffectRegion(lead + 12, lead + 30), new PathEffectRegion(lead + 20), new PathEffectRegion(lead + 26),
            new PathEffectRegion(lead + 60, lead + 76), new PathEffectRegion(lead + 66), new PathEffectRegion(lead + 72),
            new PathEffectRegion(lead + 100),
        };
        return road;
    }

    public void Run(float seconds)
    {
        // Time is rounded to whole 1/60 s frames: 0.5 s gives 30 steps, while anything under 1/120
        // s, or negative, gives none.
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
            Engine.Step(1f / 60);
    }

    /// <summary>
    /// The walk is depth first, each parent before its children and in child order, starting with t
    /// itself.
    /// </summary>
    IEnumerable<Transform> All(Transform t) => new[] { t }.Concat(Enumerable.Range(0, t.childCount).Select(t.GetChild).SelectMany(All));

    /// <summary>
    /// The first match in that order wins. Find("car") gives the CarMgr object, not the shop items'
    /// car images, because the car object comes before canvas under root.
    /// </summary>
    public GameObject Find(string name) => All(root.transform).FirstOrDefault(t => t.name == name)?.gameObject;

    static void Send<T>(GameObject go, Action<T> call)
    {
        // Missing or inactive objects get no event.
        if (go != null && go.activeInHierarchy)
            foreach (var handler in go.GetComponents<T>()) call(handler);
    }

    /// <summary>Presses a button that is active and interactable.</summary>
    public bool Click(string name)
    {
        var button = Find(name)?.GetComponent<Button>();
        // This returns false for a missing, inactive or non-interactable button, and the click
        // command prints that.
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable) return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>Pointer down at x1 on the object, a drag to x2, and up.</summary>
    public void Drag(string name, float x1, float x2)
    {
        var go = Find(name);
        // Only x varies; the event keeps y at 0.
        var e = new PointerEventData { position = new Vector3(x1, 0, 0) };
        // Input.mousePosition moves with the event, for handlers that read the mouse instead of
        // the event.
        Input.mousePosition = e.position;
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
        Input.mousePosition = e.position = new Vector3(x2, 0, 0);
        // The whole move is one drag step, so delta is x2 - x1, for example 100 for a drag from
        // 200 to 300.
        e.delta = new Vector3(x2 - x1, 0, 0);
        Send<IDragHandler>(go, h => h.OnDrag(e));
        Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
    }

    /// <summary>
    /// Each press gets fresh event data, which the EventTrigger entries on touchImg drop before
    /// calling DriftAreaMgr.OnTouchDown.
    /// </summary>
    public void Down() => Send<IPointerDownHandler>(hud.touchImg.gameObject, h => h.OnPointerDown(new PointerEventData()));

    public void Up() => Send<IPointerUpHandler>(hud.touchImg.gameObject, h => h.OnPointerUp(new PointerEventData()));

    /// <summary>The car's road and place on it, then every active text with its path.</summary>
    public string Show()
    {
        // A car on no spline prints an empty name; the position shows one decimal place.
        var sb = new StringBuilder($"car: {car.Spline?.name} at {car.AbsolutePosition:F1}\n");
        foreach (var t in All(root.transform))
        {
            var text = t.GetComponent<Text>();
            // Texts without words are skipped, and so is any text that has an inactive ancestor.
            if (text == null || text.text == "" || !t.gameObject.activeInHierarchy) continue;
            var path = t.name;
            // The path starts below root, for example canvas/hud/txt_perfect: PERFECT.
            for (var p = t.parent; p != root.transform; p = p.parent) path = p.name + "/" + path;
            sb.Append(path).Append(": ").Append(text.text).Append('\n');
        }
        return sb.ToString();
    }

    /// <summary>Runs one input line; returns what it prints.</summary>
    public string Command(string line)
    {
        // Runs of spaces make no empty words, so a blank line gives an empty array and matches
        // case null below.
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsing uses the invariant culture, so 0.5 parses the same everywhere. A missing
        // argument throws IndexOutOfRangeException and a bad number throws FormatException.
        float Arg(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        switch (a.FirstOrDefault())
        {
            case null: return "";
            case "wait": Run(Arg(1)); return "";
            case "down": Down(); return "";
            case "up": Up(); return "";
            case "click": return Click(a[1]) ? "" : a[1] + " cannot be clicked\n";
            case "drag": Drag(a[1], Arg(2), Arg(3)); return "";
            case "show": return Show();
            default: return "commands: wait SECONDS, down, up, click NAME, drag NAME X1 X2, show\n";
        }
    }
}
