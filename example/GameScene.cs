// The host's part, in Unity's place: builds the game's scene with its Inspector wiring, as Unity
// would load it, plays frames, and stands in for the renderer where the game reads the mask
// render texture. Engine scenes are not written; this builds only what the scripts dereference.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using SpitfireApi;
using UnityEngine;
using UnityEngine.UI;

public class GameScene
{
    /// <summary>
    /// Given to Spitfire as its application key and, in Build, written into the Ads component's
    /// private androidAppKey.
    /// </summary>
    public const string ApplicationKey = "example-app-key";
    public const string SharedKey = "example-shared-key";

    /// <summary>
    /// The one mask the checker reads: 256 x 256 is the 65536 pixels it allocates.
    /// </summary>
    public RenderTexture Mask;
    /// <summary>
    /// Render reads this every frame for its TextureClearer and its current maskCam, so it must be
    /// set before the first Play.
    /// </summary>
    public TexturePercentageChecker Checker;

    /// <summary>
    /// Buttons and the overlay that covers each while it is shown.
    /// </summary>
    public Dictionary<string, GameObject> Covers = new Dictionary<string, GameObject>();

    /// <summary>
    /// Each emitting trail's point in mask pixels from the last rendered frame, so every frame
    /// wipes the stretch moved since then. The entry is removed while a trail is inactive or not
    /// emitting, so a new stroke starts as a dot and doesn't join the end of the last one.
    /// </summary>
    private readonly Dictionary<TrailRenderer, Vector3> lastTrailPoints = new Dictionary<TrailRenderer, Vector3>();

    /// <summary>
    /// Ends the running scene as quitting the app would, then loads a new one: a new process on a
    /// device starts with no subscribers on the game's static events.
    /// </summary>
    public static GameScene Load(string apiUrl)
    {
        Engine.Unload();
        // A field-like static event keeps its handlers in a static field of its delegate type.
        // Nulling every such field of these four types, public or private, drops all subscribers
        // left by the previous scene; static fields of other types keep their values.
        foreach (Type type in new[] { typeof(GameManager), typeof(ProgressManager), typeof(Ads_Manager), typeof(IronSourceEvents) })
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
        }
        GameScene scene = new GameScene();
        // Build is handed to Engine.Load as a callback, so the scene's fields are set only when
        // Build runs, not by the constructor.
        Engine.Load(() => scene.Build(apiUrl));
        return scene;
    }

    private void Build(string apiUrl)
    {
        Screen.width = 540;
        Screen.height = 960;
        // Made before the rooms, because AddRoom points each mask camera's targetTexture at it.
        Mask = new RenderTexture(256, 256, 0);

        // Only apiUrl differs between loads; both keys come from the constants above.
        Spitfire spitfire = Add<Spitfire>("Spitfire", null);
        spitfire.apiUrl = apiUrl;
        spitfire.applicationKey = ApplicationKey;
        spitfire.sharedKey = SharedKey;
        spitfire.gameObject.AddComponent<DavinciExceptionHandler>();
        spitfire.gameObject.AddComponent<ExampleRegistrationListener>();

        Camera mainCamera = Add<Camera>("Main Camera", null);
        mainCamera.tag = "MainCamera";
        // Orthographic size is half the view height, so 5.5 shows 11 units, exactly one room.
        mainCamera.orthographicSize = 5.5f;
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);

        // Inactive, so Find skips everything under it: the second room, the achievement row and
        // the upgrade popup.
        Transform prefabs = Node("Prefabs", null, false).transform;
        RoomController room = AddRoom(null);
        RoomManager roomManager = Add<RoomManager>("RoomManager", null);
        roomManager.currentRoom = room;
        // A second room under Prefabs and the only entry of roomPrefabs; its mask camera also
        // targets Mask, but Render uses only Checker.maskCam.
        roomManager.roomPrefabs = new List<Transform> { AddRoom(prefabs).transform };
        roomManager.roomTransitionCurve = new AnimationCurve();
        roomManager.roomTransitionCurve.AddKey(0f, 0f);
        roomManager.roomTransitionCurve.AddKey(1f, 1f);
        roomManager.transitionSpeed = 0.5f;

        Checker = Add<TexturePercentageChecker>("TexturePercentageChecker", null);
        Checker.mask = Mask;
        // Starts as the first room's mask camera; Render follows whatever this field holds on each
        // frame.
        Checker.maskCam = room.maskCam;
        // Active from the start, so the first rendered frame fills the mask with dirt.
        Checker.TextureClearer = Node("TextureClearer", null, true);
        Checker.WindowCompleteEffect = Node("WindowCompleteEffect", null, false);

        SpongeController sponge = Add<SpongeController>("Sponge", null);
        // Render wipes the mask along every emitting TrailRenderer, so this trail is what lets the
        // sponge clean.
        sponge.tr = sponge.gameObject.AddComponent<TrailRenderer>();
        SqueegeeController squeegee = Add<SqueegeeController>("Squeegee", null);
        squeegee.tr = squeegee.gameObject.AddComponent<TrailRenderer>();
        squeegee.blade = Add<SpriteRenderer>("Blade", squeegee.transform);
        roomManager.SpongeObject = sponge.gameObject;
        roomManager.SqueegeeObject = squeegee.gameObject;

        Add<StatTracker>("StatTracker", null);

        ProgressManager progress = Add<ProgressManager>("ProgressManager", null);
        progress.progressMetre = Add<Image>("ProgressMetre", null);
        progress.ratioText = Add<Text>("RatioText", null);
        progress.currentLevelMetreText = Add<Text>("CurrentLevelMetre", null);
        progress.nextLevelMetreText = Add<Text>("NextLevelMetre", null);
        progress.currentLevelText = Add<Text>("LevelText", null);
        progress.levelUpButton = AddButton("LevelUpButton", null, progress.LevelUp).gameObject;
        progress.levelUpPopup = Node("LevelUpPopup", null, false);
        Transform levelUpPopup = progress.levelUpPopup.transform;
        progress.levelUpPopupLevelText = Add<Text>("LevelUpPopupLevel", levelUpPopup);
        progress.levelUpPopupWindowRewardText = Add<Text>("LevelUpPopupWindowReward", levelUpPopup);
        // The collect and double Texts sit on the buttons' own objects; the two buttons call
        // LevelUpPopupClosed with false and with true.
        progress.levelUpPopupCollectText = AddButton("LevelUpCollect", levelUpPopup, () => progress.LevelUpPopupClosed(false)).gameObject.AddComponent<Text>();
        progress.levelUpPopupDoubleText = AddButton("LevelUpDouble", levelUpPopup, () => progress.LevelUpPopupClosed(true)).gameObject.AddComponent<Text>();

        MoneyManager money = Add<MoneyManager>("MoneyManager", null);
        money.moneyText = Add<Text>("MoneyText", null);
        money.sponge = sponge;
        money.squeegee = squeegee;
        // Each upgrade's cover goes through out into the manager's field and is also kept in
        // Covers, so Tap refuses the button while that cover is shown.
        money.upgrade_spongeSize_text = AddUpgrade("SpongeSize", money.PurchaseUpgrade_spongeSize, out money.upgrade_spongeSize_disabled);
        money.upgrade_squeegeeSize_text = AddUpgrade("SqueegeeSize", money.PurchaseUpgrade_squeegeeSize, out money.upgrade_squeegeeSize_disabled);
        money.upgrade_squeegeeSpeed_text = AddUpgrade("SqueegeeSpeed", money.PurchaseUpgrade_squeegeeSpeed, out money.upgrade_squeegeeSpeed_disabled);
        money.upgradePopupContainer = Node("UpgradePopups", null, true).transform;
        // A popup with two Text children, active itself but hidden by its inactive parent.
        money.upgradePopup = Node("UpgradePopup", prefabs, true).transform;
        Add<Text>("Text1", money.upgradePopup);
        Add<Text>("Text2", money.upgradePopup);

        AchievementManager achievements = Add<AchievementManager>("AchievementManager", null);
        achievements.notificationIcon = Node("AchievementIcon", null, false);
        AddButton("AchievementsButton", null, achievements.ShowAchievementsPopup);
        achievements.AchievementPopup = Node("AchievementPopup", null, false);
        AddButton("AchievementPopupClose", achievements.AchievementPopup.transform, () => achievements.AchievementPopup.SetActive(false));
        achievements.AchievementParentContainer = Node("AchievementList", achievements.AchievementPopup.transform, true).transform;
        achievements.AchievementPrefab = AddAchievementRow(prefabs);
        achievements.achievements = new List<AchievementManager.Achievement>
        {
            new AchievementManager.Achievement { name = "Clean 1 window", statToCheck = trackedStat.totalWindowsCompleted, maxValue = 1, reward = 500 },
            new AchievementManager.Achievement { name = "Clean 5 windows", statToCheck = trackedStat.totalWindowsCompleted, maxValue = 5, reward = 2000 },
            new AchievementManager.Achievement { name = "Reach level 2", statToCheck = trackedStat.currentLevel, maxValue = 2, reward = 1000 }
        };

        OfflineManager offline = Add<OfflineManager>("OfflineManager", null);
        offline.offlineEarningsPopup = Node("OfflinePopup", null, false);
        offline.earningsText = Add<Text>("OfflineEarnings", offline.offlineEarningsPopup.transform);
        offline.windowRewardText = Add<Text>("OfflineWindowReward", offline.offlineEarningsPopup.transform);
        AddButton("OfflineCollect", offline.offlineEarningsPopup.transform, () => offline.PopupClosed(false));
        AddButton("OfflineDouble", offline.offlineEarningsPopup.transform, () => offline.PopupClosed(true));

        TutorialHandController tutorial = Add<TutorialHandController>("TutorialHandController", null);
        tutorial.TutorialHand = Node("TutorialHand", null, true);

        Add<Text>("ServerLevelText", null).gameObject.AddComponent<ExampleLevelIndicator>();
        Add<Button>("SettingsButton", null).gameObject.AddComponent<ExampleSettingsRequester>();

        Add<Ads_Manager>("Ads_Manager", null);
        Ads ads = Add<Ads>("Ads", null);
        // androidAppKey is a private instance field, so it is set by reflection. If the field
        // doesn't exist, GetField returns null and the SetValue call throws
        // NullReferenceException.
        typeof(Ads).GetField("androidAppKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ads, ApplicationKey);
        Add<AnalyticsManager>("AnalyticsManager", null);
        Add<FacebookManager>("FacebookManager", null);

        // Last: its Start changes the state, and the objects that listen to StateChanged in their
        // Start must have started before it.
        Add<GameManager>("GameManager", null);
    }

    /// <summary>
    /// A room 11 units tall with its window at its centre, the mask camera over the window and a
    /// dancing character.
    /// </summary>
    private RoomController AddRoom(Transform parent)
    {
        RoomController room = Add<RoomController>("Room", parent);
        room.window = Node("Window", room.transform, true);
        room.maskCam = Add<Camera>("MaskCamera", room.transform);
        // Size 2.23 gives a view 4.46 units tall, which Render maps onto the mask's 256 rows.
        room.maskCam.orthographicSize = 2.23f;
        // Both rooms' cameras target the same Mask, so all rooms share one texture.
        room.maskCam.targetTexture = Mask;
        room.maskCam.transform.position = new Vector3(0f, 0f, -1f);
        room.characterAnim = Add<Animation>("Character", room.transform);
        PositionCameraToWindow positioner = room.gameObject.AddComponent<PositionCameraToWindow>();
        positioner.maskCam = room.maskCam;
        positioner.window = (RectTransform)room.window.transform;
        return room;
    }

    private Transform AddAchievementRow(Transform parent)
    {
        Transform row = Node("AchievementRow", parent, true).transform;
        Add<Text>("Description", row);
        Add<Text>("RewardAmount", row);
        Transform progressBar = Node("ProgressBar", row, true).transform;
        Add<Image>("ProgressFill", progressBar);
        Add<Text>("ProgressNumber", progressBar);
        Transform claim = Node("Button", row, false).transform;
        Add<Button>("ButtonBG", claim);
        Node("Completed", row, false);
        Node("FX_CoinsAwarded", row, false);
        return row;
    }

    /// <summary>
    /// For "SpongeSize" this makes the SpongeSizeUpgrade button, a hidden SpongeSizeDisabled cover
    /// and a SpongeSizeCost Text inside it. The cover is recorded in Covers under
    /// "SpongeSizeUpgrade", and the Text is returned.
    /// </summary>
    private Text AddUpgrade(string name, UnityEngine.Events.UnityAction purchase, out GameObject disabled)
    {
        Button button = AddButton(name + "Upgrade", null, purchase);
        disabled = Node(name + "Disabled", button.transform, false);
        Covers[button.name] = disabled;
        return Add<Text>(name + "Cost", button.transform);
    }

    private Button AddButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Node(name, parent, true).AddComponent<T>();
    }

    private static GameObject Node(string name, Transform parent, bool active)
    {
        // Always with a RectTransform, so any transform made here may be cast to RectTransform.
        GameObject gameObject = new GameObject(name, typeof(RectTransform));
        // Passing false keeps the local position, rotation and scale and does not preserve the
        // world ones; a null parent leaves the object at the root.
        gameObject.transform.SetParent(parent, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Plays frames for that much game time, 60 a second; a millisecond of real time each lets the
    /// server's answers come in.
    /// </summary>
    public void Play(float seconds)
    {
        // 0.5 seconds gives 30 frames and 1/60 second gives 1; a zero or negative time plays none.
        int frames = Mathf.RoundToInt(seconds * 60f);
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            Render();
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Presses at one screen point, moves to the other over 20 frames, and releases.
    /// </summary>
    public void Drag(Vector3 from, Vector3 to)
    {
        // i runs from 0 to 20, so the pointer is held at 21 points, one frame each. From (0, 0) to
        // (100, 0), frame 10 is at (50, 0). With the release frame, a drag takes 22 frames.
        for (int i = 0; i <= 20; i++)
        {
            Input.SetPointer(Vector3.Lerp(from, to, i / 20f), true);
            Play(1f / 60f);
        }
        Input.SetPointer(to, false);
        Play(1f / 60f);
    }

    /// <summary>
    /// The first active object of that name, in the order the hierarchy is drawn.
    /// </summary>
    public GameObject Find(string name)
    {
        // Only root objects start a search, and children are reached through their transforms, so
        // each subtree is searched once, depth first.
        foreach (GameObject gameObject in Engine.GameObjects)
        {
            if (gameObject.transform.parent == null)
            {
                GameObject found = Find(gameObject.transform, name);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    private static GameObject Find(Transform transform, string name)
    {
        // This is checked before the name, so an inactive object and everything below it never
        // match, even when a deeper object has the name.
        if (!transform.gameObject.activeInHierarchy)
        {
            return null;
        }
        if (transform.name == name)
        {
            return transform.gameObject;
        }
        foreach (Transform child in transform)
        {
            GameObject found = Find(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Clicks the named object's Button as a finger would; returns why not when it can't.
    /// </summary>
    public string Tap(string name)
    {
        // Find skips inactive objects, so a hidden button reports "no button" and not "disabled".
        GameObject target = Find(name);
        Button button = target == null ? null : target.GetComponent<Button>();
        if (button == null)
        {
            return "no button " + name + " on screen";
        }
        GameObject cover;
        // Only names registered by AddUpgrade have covers. activeSelf reads the cover's own flag,
        // not its parents'.
        if (Covers.TryGetValue(name, out cover) && cover.activeSelf)
        {
            return name + " is disabled";
        }
        // The listeners run at once; one frame then plays so the scripts react before Tap returns.
        button.onClick.Invoke();
        Play(1f / 60f);
        return null;
    }

    /// <summary>
    /// The share of the mask that is wiped.
    /// </summary>
    public float Wiped()
    {
        int wiped = 0;
        foreach (Color32 pixel in Mask.pixels)
        {
            // Dirt is written with red 0 and wiped pixels with 255, so any red above 127 counts as
            // wiped. 16384 wiped pixels of 65536 gives 0.25.
            if (pixel.r > 127)
            {
                wiped++;
            }
        }
        return (float)wiped / Mask.pixels.Length;
    }

    /// <summary>
    /// The renderer's part, after the scripts of a frame: while the clearer is shown the mask is
    /// dirt; each emitting trail wipes along its path of the frame, at its width, through the
    /// current mask camera.
    /// </summary>
    private void Render()
    {
        // While the clearer is active it refills the whole mask with dirt on every frame, before
        // that frame's trails wipe.
        if (Checker.TextureClearer.activeInHierarchy)
        {
            for (int i = 0; i < Mask.pixels.Length; i++)
            {
                Mask.pixels[i] = new Color32(0, 0, 0, 255);
            }
        }
        // Read each frame, so when the checker is pointed at another room's camera the wipes
        // follow it.
        Camera maskCam = Checker.maskCam;
        foreach (GameObject gameObject in Engine.GameObjects)
        {
            TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
            if (trail == null)
            {
                continue;
            }
            if (!gameObject.activeInHierarchy || !trail.emitting)
            {
                lastTrailPoints.Remove(trail);
                continue;
            }
            // A point in maskCam's screen space, which Wipe treats as mask pixel coordinates.
            Vector3 point = maskCam.WorldToScreenPoint(trail.transform.position);
            Vector3 last;
            if (!lastTrailPoints.TryGetValue(trail, out last))
            {
                // First frame of a stroke: from and to are the same point, so Wipe paints a disc.
                last = point;
            }
            lastTrailPoints[trail] = point;
            // Half the trail's starting width is a radius in world units. The camera's view is
            // twice its orthographic size tall and spans Mask.height pixels. Width 0.5 at size
            // 2.23 gives 0.25 / 4.46 * 256 ≈ 14.35 pixels.
            float radius = trail.widthCurve.Evaluate(0f) / 2f / (maskCam.orthographicSize * 2f) * Mask.height;
            Wipe(last, point, radius);
        }
    }

    private void Wipe(Vector3 from, Vector3 to, float radius)
    {
        // The segment's bounding box, widened by the radius and clamped to the texture; the +1 on
        // the upper edges covers the pixel lost when the cast truncates.
        int xMin = Mathf.Clamp((int)(Math.Min(from.x, to.x) - radius), 0, Mask.width - 1);
        int xMax = Mathf.Clamp((int)(Math.Max(from.x, to.x) + radius) + 1, 0, Mask.width - 1);
        int yMin = Mathf.Clamp((int)(Math.Min(from.y, to.y) - radius), 0, Mask.height - 1);
        int yMax = Mathf.Clamp((int)(Math.Max(from.y, to.y) + radius) + 1, 0, Mask.height - 1);
        float dx = to.x - from.x;
        float dy = to.y - from.y;
        float lengthSquared = dx * dx + dy * dy;
        for (int y = yMin; y <= yMax; y++)
        {
            for (int x = xMin; x <= xMax; x++)
            {
                // Distance from the pixel's centre to the segment.
                float px = x + 0.5f - from.x;
                float py = y + 0.5f - from.y;
                // t is where the pixel projects onto the segment, clamped to its ends; a
                // zero-length segment uses t = 0, the distance to from. For from (10, 10) to (20,
                // 10) with radius 3, pixel (15, 12) gives t 0.55 and distance² 6.25 ≤ 9, so it is
                // wiped; pixel (15, 13) gives 12.25 and is not.
                float t = lengthSquared > 0f ? Mathf.Clamp((px * dx + py * dy) / lengthSquared, 0f, 1f) : 0f;
                float ex = px - t * dx;
                float ey = py - t * dy;
                if (ex * ex + ey * ey <= radius * radius)
                {
                    // Rows are stored one after another, so pixel (x, y) is at y * width + x;
                    // white marks it wiped.
                    Mask.pixels[y * Mask.width + x] = new Color32(255, 255, 255, 255);
                }
            }
        }
    }
}
