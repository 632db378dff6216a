// The host part: the "Editor" scene (every race and the circuit editor) and the prefabs it loads: the circuit pieces
// of SceneCreator's catalogue, the race cars and drivers of GameDatabase, and the in-race pause screen.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PIECES = SceneCreator.PIECES;

public static class RaceScene
{
    public const float CurveRadius = 10f;
    // The grid: one start point per entry of GameInfo.players, on the two rails of the start piece.
    static readonly Vector3[] Grid = { new Vector3(-1f, 0.35f, 0.5f), new Vector3(1f, 0.35f, 0.5f), new Vector3(-1f, 0.35f, 4f), new Vector3(1f, 0.35f, 4f) };
    static readonly PIECES[] Catalogue = { PIECES.META, PIECES.RECTA_CORTA, PIECES.RECTA_LARGA, PIECES.CURVA_DER, PIECES.CURVA_IZQ, PIECES.RECTA_ELEVACION, PIECES.RECTA_BAJADA };

    public static void Register()
    {
        EngineHost.RegisterScene("Editor", BuildScene);
        foreach (var type in Catalogue)
        {
            var t = type;
            EngineHost.RegisterPrefab("Pieces/" + t, () => Piece(t));
        }
        foreach (var car in Content.Cars()) EngineHost.RegisterPrefab(car.PrefabPath, () => Car(car.Name));
        foreach (var driver in Content.Drivers()) EngineHost.RegisterPrefab(driver.PrefabPath, () => Driver(driver.Name));
        ScreenPrefabs.Screen<SettingsInGame>("SettingsInGame", PauseScreen);
        RaceParts.Register();
    }

    static void BuildScene()
    {
        var root = Build.Obj("Editor", null);
        root.AddComponent<BaseScene>().context = BaseScene.GAMECONTEXT.GC_GAME;
        // EventSystemInit gives the navigation module the saved control bindings.
        var events = Build.Obj("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule), typeof(EventSystemInit));
        Ambient(root.transform);
        var levels = Build.Add<IALEVELS>("IALevels", root.transform);
        levels.EASY_LEVEL_MULTIPLIERS = new IAPARAMETERS { NormalSpeed = 0.9f, TurboSpeed = 0.9f, angularDrag = 0f };
        levels.NORMAL_LEVEL_MULTIPLIERS = new IAPARAMETERS { angularDrag = 0f };
        levels.HARD_LEVEL_MULTIPLIERS = new IAPARAMETERS { NormalSpeed = 1.1f, TurboSpeed = 1.1f, angularDrag = 0f };
        Build.Add<Perception>("Perception", root.transform);
        var hud = PositionHud(root.transform, Grid.Length);
        // Created before the scripts that collect the cars in their Awake (UserControl, EditorCamera).
        Circuit(root.transform);

        var ui = Build.Obj("UI", root.transform, typeof(RectTransform), typeof(Canvas));
        var userUI = Build.Add<UserUI>("UserUI", ui.transform);
        userUI.RecommendedSpeed = Build.Text("RecommendedSpeed", ui.transform);
        var control = Build.Add<UserControl>("UserControl", ui.transform);
        control.Positionmgr = hud;
        control.DirectionControl = Build.Button("Direction", ui.transform);
        control.TurboControl = Build.Button("Turbo", ui.transform);
        control.TurboControl.gameObject.AddComponent<ButtonExtension>();
        RaceParts.Scene(root.transform, ui.transform, control, userUI);
        control.Speed = Build.Text("Speed", ui.transform);
        control.speedController = Build.Add<SpeedController>("SpeedBar", ui.transform);
        control.speedController.Bar = Build.Image("Bar", control.speedController.transform);
        WorldScreens.RewardsWindow(ui.transform);

        var camera = Build.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(EditorCamera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 5f, -8f);
        var screens = Build.Add<ScreenManager>("ScreenManager", root.transform);
        screens.LoadOnStart = false;
        screens.cameraMain = camera.GetComponent<Camera>();
        screens.inputModule = events.GetComponent<StandaloneInputModule>();
        screens.Screens.Add("SettingsInGame", "Screens/SettingsInGame");
        Build.Button("Pause", ui.transform).gameObject.AddComponent<SettingsInGameButton>().ScreenMgr = screens;
    }

    public static AmbientMgr Ambient(Transform parent)
    {
        var ambient = Build.Add<AmbientMgr>("Ambient", parent);
        var light = new LightData { ambient = new Color(0.7f, 0.75f, 0.8f), EulerRotation = new Vector3(50f, -30f, 0f), color = new Color(1f, 0.95f, 0.8f), intensity = 1.2f };
        ambient.ambients.Add(new Ambient { lightData = light, skyParameters = new SkyBoxParameters { SkyBoxName = "Day" }, MusicNames = { "Race1", "Race2" } });
        ambient.currentIndex = 0;
        return ambient;
    }

    // Perception's ranking panel: a slot per car (place number, portrait, frame, back, stars) and the lap texts.
    public static PositionMgr PositionHud(Transform parent, int cars)
    {
        var mgr = Build.Add<PositionMgr>("Position", parent);
        var root = mgr.transform;
        mgr.NumLaps = Build.Text("Laps", root);
        mgr.BestLap = Build.Text("BestLap", root);
        mgr.CurrentLap = Build.Text("CurrentLap", root);
        for (int i = 0; i < cars; i++)
        {
            mgr.Numbers.Add(Build.Text("Number" + i, root));
            mgr.ExtraNumbers.Add(Build.Text("Extra" + i, root));
            mgr.Images.Add(Build.Image("Portrait" + i, root));
            mgr.Marcos.Add(Build.Image("Frame" + i, root));
            mgr.Backs.Add(Build.Image("Back" + i, root));
            mgr.TargetTransforms.Add(Build.Obj("Slot" + i, root).transform);
            mgr.Stars.Add(new StarsTransforms { star1 = Build.Obj("Star1", root).transform, star2 = Build.Obj("Star2", root).transform, star3 = Build.Obj("Star3", root).transform });
        }
        return mgr;
    }

    // The circuit: SceneCreator with the piece catalogue, the start piece, the grid and the paint material.
    public static SceneCreator Circuit(Transform parent)
    {
        var creator = Build.Add<SceneCreator>("Circuit", parent);
        foreach (var type in Catalogue)
            creator.EditorTracks.Add(new TrackItem { PieceType = type, Track = Resources.Load<GameObject>("Pieces/" + type).GetComponent<SceneTrack>() });
        var start = Piece(PIECES.SALIDA);
        start.transform.SetParent(creator.transform, false);
        creator.Scene.Add(start.GetComponent<SceneTrack>());
        // The start piece is never linked, so its volume is on from the start: no piece is laid over it.
        start.GetComponent<SceneTrack>().enabledCollision = true;
        foreach (var point in Grid)
        {
            var t = Build.Obj("StartPoint", creator.transform).transform;
            t.localPosition = point;
            creator.StartPoints.Add(t);
        }
        creator.CarPaintingMaterial = new Material(Shader.Find("Custom/CarPainting"));
        EditorUI.Add(creator);
        return creator;
    }

    // A piece: a road box on WAY, its "Collider" on MAP, Prev/Next joints, three waypoints on each rail and the
    // computer drivers' speed along each rail.
    public static GameObject Piece(PIECES type)
    {
        const float R = CurveRadius;
        bool curve = type == PIECES.CURVA_DER || type == PIECES.CURVA_IZQ;
        float length = type == PIECES.RECTA_LARGA ? 20f : type == PIECES.RECTA_CORTA || Rise(type) != 0f ? 10f : 5f;
        var root = new GameObject(type.ToString(), typeof(SceneTrack), typeof(NetworkPiece));
        var track = root.GetComponent<SceneTrack>();
        track.Type = type;
        track.IASpeedOnLeftRail = Flat(curve ? 0.8f : 1f);
        track.IASpeedOnRightRail = Flat(1f);
        var road = Build.Obj("Road", root.transform, typeof(MeshRenderer), typeof(BoxCollider));
        road.layer = LayerMask.NameToLayer("WAY");
        var box = road.GetComponent<BoxCollider>();
        box.center = curve ? new Vector3(R / 2f, -0.5f, R / 2f) : new Vector3(0f, -0.5f, length / 2f);
        box.size = curve ? new Vector3(R + 6f, 1f, R + 6f) : new Vector3(6f, 1f, length);
        Build.Obj("Collider", root.transform, typeof(BoxCollider)).layer = LayerMask.NameToLayer("MAP");
        Build.Obj("Prev", root.transform);
        var next = Build.Obj("Next", root.transform);
        next.transform.localPosition = curve ? new Vector3(R, 0f, R) : new Vector3(0f, 0f, length);
        if (curve) next.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        for (int rail = 1; rail <= 2; rail++)
            for (int i = 1; i <= 3; i++)
            {
                float side = rail == 1 ? -1f : 1f, f = i / 3f, a = f * (float)System.Math.PI / 2f;
                Build.Obj("C" + rail + "_" + i, root.transform).transform.localPosition = curve
                    ? new Vector3(R - (R - side) * (float)System.Math.Cos(a), 0f, (R - side) * (float)System.Math.Sin(a)) : new Vector3(side, 0f, f * length);
            }
        Reshape(root, type, length);
        RaceParts.Dress(root, type);
        return root;
    }

    public const float RampRise = 2f;
    const int RampSteps = 10;

    static float Rise(PIECES type) { return type == PIECES.RECTA_ELEVACION ? RampRise : type == PIECES.RECTA_BAJADA ? -RampRise : 0f; }

    // The piece's body (its road's hits name the piece) and its volume on MAP, which meets the volumes of the other
    // pieces only: the ground of its road, kept half a metre off each joint and side. The left curve is the right one
    // mirrored, its rail 1 kept on the left. A ramp lifts what lies along it, and its road is steps low enough for the
    // wheels, since rays meet a box's bounds.
    static void Reshape(GameObject root, PIECES type, float length)
    {
        const float R = CurveRadius;
        var track = root.GetComponent<SceneTrack>();
        root.AddComponent<Rigidbody>().useGravity = false;
        var volume = root.transform.Find("Collider").GetComponent<BoxCollider>();
        bool curve = type == PIECES.CURVA_DER || type == PIECES.CURVA_IZQ;
        volume.center = curve ? new Vector3((R - 3f) / 2f, -0.5f, (R + 3f) / 2f) : new Vector3(0f, -0.5f, length / 2f);
        volume.size = (curve ? new Vector3(R + 3f, 1f, R + 3f) : new Vector3(6f, 1f, length)) - new Vector3(1f, 0f, 1f);
        if (type == PIECES.CURVA_IZQ)
        {
            foreach (var t in root.GetComponentsInChildren<Transform>())
            {
                t.localPosition = new Vector3(-t.localPosition.x, t.localPosition.y, t.localPosition.z);
                var q = t.localRotation;
                t.localRotation = new Quaternion(q.x, -q.y, -q.z, q.w);
                t.name = t.name.StartsWith("C1_") ? "C2_" + t.name.Substring(3) : t.name.StartsWith("C2_") ? "C1_" + t.name.Substring(3) : t.name;
            }
            foreach (var box in root.GetComponentsInChildren<BoxCollider>())
                box.center = new Vector3(-box.center.x, box.center.y, box.center.z);
            var left = track.IASpeedOnLeftRail;
            track.IASpeedOnLeftRail = track.IASpeedOnRightRail;
            track.IASpeedOnRightRail = left;
        }
        float rise = Rise(type);
        if (rise == 0f) return;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            var t = root.transform.GetChild(i);
            t.localPosition += new Vector3(0f, rise * t.localPosition.z / length, 0f);
        }
        volume.center += new Vector3(0f, rise / 2f, 0f);
        volume.size += new Vector3(0f, Mathf.Abs(rise), 0f);
        var road = root.transform.Find("Road").gameObject;
        for (int i = 0; i < RampSteps; i++)
        {
            var step = i == 0 ? road.GetComponent<BoxCollider>() : road.AddComponent<BoxCollider>();
            step.center = new Vector3(0f, rise * (i + 0.5f) / RampSteps - 0.5f, (i + 0.5f) * length / RampSteps);
            step.size = new Vector3(6f, 1f, length / RampSteps);
        }
    }

    static AnimationCurve Flat(float value) { return new AnimationCurve(new Keyframe(0f, value), new Keyframe(1f, value)); }

    // A race car: what AutomaticDriver, its IADriver and SceneCreator look up. Its wheels' centres are at the car's
    // height, 0.35 above the road; the follower is on the car itself (PositionMgr and Perception key by it).
    public static GameObject Car(string name = "CocheCaracol")
    {
        var go = new GameObject(name, typeof(Rigidbody));
        go.layer = LayerMask.NameToLayer("CAR");
        var car = go.AddComponent<AutomaticDriver>();
        car.follower = go.AddComponent<TrackFollower>();
        car.body = go.GetComponent<Rigidbody>();
        car.maxspeed = 50f;
        car.maxspeedOnTurbo = 80f;
        car.pid = new NEWPID();
        car.TurnErrorCurve = new AnimationCurve(new Keyframe(0f, 0f, 20f, 20f), new Keyframe(0.05f, 1f, 20f, 0f));
        car.TerrainLayerMask = 1 << LayerMask.NameToLayer("WAY");
        // The body (its animator plays the car's turn, jump and turbo): its skin is the texture that the driver's paint
        // replaces (its name holds the car's name).
        var skin = new Texture2D(4, 4) { name = name };
        Build.Obj("Body", go.transform, typeof(MeshRenderer), typeof(Animator)).GetComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { mainTexture = skin };
        car.COM = Build.Obj("COM", go.transform).transform;
        car.Chair = Build.Obj("Chair", go.transform).transform;
        car.ParentTurboParticles = Build.Obj("Turbo", go.transform).transform;
        car.TurboAudioSource = car.ParentTurboParticles.gameObject.AddComponent<AudioSource>();
        car.HandAnimator = Build.Obj("Hand", go.transform, typeof(Animator)).GetComponent<Animator>();
        Build.Obj("Listener", go.transform, typeof(AudioListener));
        Build.Add<Marker>("Marker", go.transform).currentMaterial = new Material(Shader.Find("Standard")) { color = Color.red };
        var damage = RaceParts.Damage(go);
        Build.Add<BreakMirrorMgr>("Mirror", go.transform).cristal = damage.cristal;
        foreach (var x in new[] { -0.8f, 0.8f })
            foreach (var z in new[] { -1.25f, 1.25f })
            {
                var wheel = Build.Obj("Wheel", go.transform, typeof(WheelCollider), typeof(WheelController));
                wheel.transform.localPosition = new Vector3(x, 0f, z);
                wheel.layer = go.layer;
            }
        var ia = Build.Add<IADriver>("IA", go.transform);
        ia.Automatic = car;
        ia.EASY_LEVEL = new IAMODE();
        ia.NORMAL_LEVEL = new IAMODE();
        ia.HARD_LEVEL = new IAMODE();
        RaceParts.Equip(go, car);
        return go;
    }

    // A driver model: the ragdoll (its bones under ParentRagdoll) and the animator the car plays with it.
    public static GameObject Driver(string name)
    {
        var go = new GameObject(name, typeof(Animator));
        var ragdoll = go.AddComponent<RagdollMgr>();
        ragdoll.ParentRagdoll = Build.Obj("Bones", go.transform, typeof(Rigidbody), typeof(BoxCollider)).transform;
        ragdoll.ParentRagdoll.gameObject.layer = LayerMask.NameToLayer("RAGDOLL");
        return go;
    }

    // The pause screen: volume, quality and language controls, and the ways out (resume, restart, main menu).
    static void PauseScreen(GameObject go, SettingsInGame screen)
    {
        var t = go.transform;
        go.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        screen.MasterGroup = Resources.Load<AudioMixer>("Sounds/Master").FindMatchingGroups("Master")[0];
        screen.BackToGameButton = Build.Button("BackToGame", t, screen, "GoBackToGame", "Resume").gameObject;
        screen.StartOption = screen.BackToGameButton;
        screen.ResetGameButton = Build.Button("Restart", t, screen, "ResetGame", "Restart");
        Build.Button("BackToMenu", t, screen, "GoBackToMenu", "MainMenu");
        screen.MasterVolume = Build.Label(Slider("MasterVolume", t, screen, "SetMasterVolume", -80f, 0f), "MasterVolume");
        screen.FXVolume = Build.Label(Slider("FXVolume", t, screen, "SetFXVolume", -80f, 0f), "FXVolume");
        screen.MusicVolume = Build.Label(Slider("MusicVolume", t, screen, "SetMusicVolume", -80f, 0f), "MusicVolume");
        screen.Quality = Build.Label(Slider("Quality", t, screen, "SetGameQuality", 0f, 5f), "QUALITY");
        Build.Label(Slider("Resolution", t, screen, "SetGameResolution", 0.5f, 1f), "Resolution");
        Build.Label(Slider("Shaders", t, screen, "SetShaderQuality", 0f, 2f), "ShadersQuality");
        screen.Language = Build.Add<Dropdown>("Language", t);
        Build.Text("Language", screen.Language.transform);
        EngineHost.AddPersistentListener(screen.Language.onValueChanged, screen, "SetLanguage");
        screen.languageText = Build.Text("LanguageName", t);
    }

    static Slider Slider(string name, Transform parent, Object target, string method, float min, float max)
    {
        var slider = Build.Add<Slider>(name, parent);
        slider.minValue = min;
        slider.maxValue = max;
        EngineHost.AddPersistentListener(slider.onValueChanged, target, method);
        return slider;
    }
}
