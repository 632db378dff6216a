// The host part, for RaceScene: what the race car holds besides driving (its parts as the garage names them, the
// gadgets with their animators, the cameras and sounds), what the race scene holds for the power-ups, the music, the
// sky and the HUD's gadget button, windscreen and damage panel, the drivers' portraits for the place panel, and the
// reload points and obstacles of the circuit pieces.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using If = UnityEngine.EngineHost.AnimatorConditionMode;
using PIECES = SceneCreator.PIECES;

public static class RaceParts
{
    // The car's body box, on its wheels clear of the road.
    public static readonly Vector3 BodyCenter = new Vector3(0f, 0.35f, 0f), BodySize = new Vector3(1.4f, 0.5f, 2.6f);
    const float Clip = 0.25f;

    // The drivers' portraits on the place panel: SceneCreator finds them by the driver's sprite name.
    public static void Register()
    {
        foreach (var driver in Content.Drivers())
        {
            string path = "UI/Nueva/Race/" + driver.sprite;
            EngineHost.RegisterAsset(path, Resources.Load<Sprite>(path));
        }
    }

    // A box collider on its own object, placed in its parent, on the given layer.
    public static GameObject Box(string name, Transform parent, Vector3 center, Vector3 size, string layer = "CAR")
    {
        var go = Build.Obj(name, parent, typeof(BoxCollider));
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.localPosition = center;
        go.GetComponent<BoxCollider>().size = size;
        return go;
    }

    // The parts, named as the garage (EditPlayer) and LoadSaveCar know them, each with its mesh, box, saved mesh and
    // damage; the chassis takes the hits of the car's body (PhysicNode). A crash at 11 m/s (40 km/h) or more takes over
    // half of a part, a fifth of the bonnet and a tenth of the chassis; racers rubbing against each other leave no dent.
    public static ChasisDamageMgr Damage(GameObject car)
    {
        var damage = Build.Add<ChasisDamageMgr>("Damage", car.transform);
        var t = damage.transform;
        var body = Box("PhysicNode", car.transform, BodyCenter, BodySize);
        damage.chasis = Tough(body.AddComponent<Deformable>(), 10f, 150f);
        damage.chasis.filter = Mesh(Build.Obj(GarageScreens.Parts[0], body.transform));
        damage.chasis.Detachable = false;
        damage.capot = Part(1, t);
        damage.capot.SpeedToDestroy = 60f;
        damage.parachoques = Part(2, t);
        damage.tuboEscape = Part(3, t);
        damage.cristal = Part(4, t);
        car.AddComponent<LoadSaveCar>().CarName = car.name;
        return damage;
    }

    // Each part's box on the car (centre, size), in GarageScreens.Parts' order: chassis, bonnet, bumper, exhaust, glass.
    static readonly Vector3[,] Boxes =
    {
        { BodyCenter, BodySize }, { new Vector3(0f, 0.7f, 0.85f), new Vector3(1.2f, 0.15f, 0.8f) },
        { new Vector3(0f, 0.25f, 1.4f), new Vector3(1.4f, 0.3f, 0.2f) }, { new Vector3(0.4f, 0.25f, -1.4f), new Vector3(0.3f, 0.2f, 0.3f) },
        { new Vector3(0f, 0.85f, 0.2f), new Vector3(1.2f, 0.3f, 0.2f) },
    };

    static Deformable Part(int index, Transform parent)
    {
        var go = Box(GarageScreens.Parts[index], parent, Boxes[index, 0], Boxes[index, 1]);
        Mesh(go);
        return Tough(go.AddComponent<Deformable>(), 7f, 20f);
    }

    static MeshFilter Mesh(GameObject go)
    {
        var filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = PartMesh(go.name);
        go.AddComponent<LoadSaveMeshItem>();
        return filter;
    }

    // A part's mesh (in the race and in the garage): 3 × 3 × 3 points over its box, so that a hit anywhere on it dents it.
    public static Mesh PartMesh(string part)
    {
        var size = Boxes[System.Array.IndexOf(GarageScreens.Parts, part), 1];
        var points = new List<Vector3>();
        for (int i = 0; i < 27; i++)
            points.Add(new Vector3((i % 3 - 1) * size.x, (i / 3 % 3 - 1) * size.y, (i / 9 - 1) * size.z) * 0.5f);
        return new Mesh { name = part, vertices = points.ToArray() };
    }

    static Deformable Tough(Deformable part, float minSpeed, float destroySpeed)
    {
        part.MinImpactSpeed = minSpeed;
        part.SpeedToDestroy = destroySpeed;
        return part;
    }

    // The rest of the car: its mass (a shovel's blow is an impulse), engine and pick-up sounds, the minimap and missile
    // cameras, and the gadgets (GadgetMgr.GADCHETS order), hidden until used: the shovel and the fist act from the car,
    // copies of the bomb, missile and banana are thrown. The car's animator raises the bonnet, the hand's plays each gadget.
    public static void Equip(GameObject go, AutomaticDriver car)
    {
        var t = go.transform;
        car.body.mass = 1000f;
        car._audioSource = Build.Add<AudioSource>("Engine", t);
        car._audioSource.clip = Sound("Engine");
        car.AudioExtra = Build.Add<AudioSource>("AudioExtra", t);
        car.PickPowerUp = Sound("PickPowerUp");
        car.PickPowerUpFail = Sound("PickPowerUpFail");
        car.MapCamera = Camera("MapCamera", t);
        car.MapCamera.target = t;
        car.MapCamera.offset = new Vector3(0f, 20f, 0f);
        car.MissileCamera = Camera("MissileCamera", t);
        car.MissileCamera.gameObject.SetActive(false);

        var own = new List<Collider>(go.GetComponentsInChildren<Collider>());
        var mgr = Build.Add<GadgetMgr>("Gadgets", t);
        mgr.gameObject.AddComponent<AudioSource>();
        mgr.armSound = Sound("Arm");
        mgr.CarAnimator = t.Find("Body").GetComponent<Animator>();
        mgr.CarAnimator.runtimeAnimatorController = CarController();
        mgr.HandAnimator = car.HandAnimator;
        mgr.HandAnimator.runtimeAnimatorController = HandController();

        var shovel = Box("Pala", mgr.transform, new Vector3(0f, 0.35f, 2.2f), new Vector3(1.4f, 0.4f, 1f));
        mgr.PalaCallbacks = shovel.AddComponent<ColliderCallbacks>();
        var fist = Gadget<Punch>("Puño", mgr.transform, new Vector3(0f, 0.35f, -2f), new Vector3(2.4f, 0.5f, 1.4f), own, false);
        fist.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        fist.punchAudio = Sound("Punch");
        // Δv 20 m/s for a push of one physics step.
        fist.force = 1000f;
        var bomb = Gadget<LimpetBomb>("Bomba", mgr.transform, new Vector3(0f, 0.35f, -1.7f), new Vector3(0.4f, 0.4f, 0.4f), own, true);
        bomb.System = Particles("Explosion", bomb.transform);
        bomb.OnAttachedSound = Sound("BombAttached");
        bomb.OnExplossionSound = Sound("Explosion");
        var missile = Gadget<Missile>("Misil", mgr.transform, new Vector3(0f, 1f, 0.5f), new Vector3(0.3f, 0.3f, 0.8f), own, true);
        // The thrown copy keeps its creator (the one the missile must not hit).
        missile.creator = car;
        missile.fire = Particles("Fire", missile.transform);
        missile.Explosion = Particles("Explosion", missile.transform);
        missile.LaunchSound = Sound("MissileLaunch");
        missile.ExplosionSound = Sound("Explosion");
        var banana = Gadget<Banana>("Platano", mgr.transform, new Vector3(0f, -0.1f, -1.7f), new Vector3(0.3f, 0.3f, 0.3f), own, true);
        banana.animator = Build.Animator(Build.Obj("Model", banana.transform), Controller("Banana", ("Impact", AnimatorControllerParameterType.Float, 0f)));
        banana.System = Particles("Slide", banana.transform);
        banana.slideSound = Sound("Slide");
        foreach (var gadget in new[] { shovel, fist.gameObject, bomb.gameObject, missile.gameObject, banana.gameObject })
        {
            gadget.SetActive(false);
            mgr.Gadgets.Add(gadget);
        }
    }

    // A gadget held by the car, with its sound and the car's colliders to ignore; a thrown one has its own body, still
    // while held.
    static T Gadget<T>(string name, Transform parent, Vector3 center, Vector3 size, List<Collider> own, bool thrown) where T : Gadget
    {
        var go = Box(name, parent, center, size, thrown ? "DINAMIC" : "CAR");
        go.AddComponent<AudioSource>();
        if (thrown)
        {
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
        }
        var gadget = go.AddComponent<T>();
        gadget.collidersToIgnore = own;
        return gadget;
    }

    static EditorCamera Camera(string name, Transform parent)
    {
        return Build.Obj(name, parent, typeof(UnityEngine.Camera), typeof(EditorCamera)).GetComponent<EditorCamera>();
    }

    static AudioClip Sound(string name) { return Resources.Load<AudioClip>("Sounds/" + name); }

    static ParticleSystem Particles(string name, Transform parent) { return Build.Add<ParticleSystem>(name, parent); }

    static RuntimeAnimatorController Controller(string name, params (string name, AnimatorControllerParameterType type, float value)[] parameters)
    {
        var c = EngineHost.Controller(name);
        foreach (var p in parameters) EngineHost.AddParameter(c, p.name, p.type, p.value);
        return c;
    }

    // The car's animator: what AutomaticDriver plays on it, and the bonnet that opens while a gadget is used.
    static RuntimeAnimatorController CarController()
    {
        var c = Controller("RaceCar", ("Turn", AnimatorControllerParameterType.Float, 0f), ("UsingTurbo", AnimatorControllerParameterType.Bool, 0f),
            ("Jumping", AnimatorControllerParameterType.Bool, 0f), ("BreakCristal", AnimatorControllerParameterType.Trigger, 0f), ("Gadget", AnimatorControllerParameterType.Bool, 0f));
        foreach (var state in new[] { "Capo Bajado", "Levantar_Capo", "Capo Subido", "Bajar_Capo" }) EngineHost.AddState(c, state, Clip);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, "Capo Bajado", "Levantar_Capo", false, ("Gadget", If.If, 0f));
        EngineHost.AddTransition(c, "Levantar_Capo", "Capo Subido", true);
        EngineHost.AddTransition(c, "Capo Subido", "Bajar_Capo", false, ("Gadget", If.IfNot, 0f));
        EngineHost.AddTransition(c, "Bajar_Capo", "Capo Bajado", true);
        return c;
    }

    // The hand under the bonnet: it takes out the gadget of "Type" (the bomb to the side of "Left"), the shovel stays out
    // until it hits a car or is put away; then it rests.
    static RuntimeAnimatorController HandController()
    {
        var c = Controller("Hand", ("Type", AnimatorControllerParameterType.Int, -1f), ("Left", AnimatorControllerParameterType.Bool, 0f),
            ("DetectedCar", AnimatorControllerParameterType.Trigger, 0f), ("Off", AnimatorControllerParameterType.Bool, 0f));
        foreach (var state in new[] { "Guardada", "Pala_Desplegada", "Puño", "Bomba_Izq", "Bomba_Der", "Misil", "Platano", "Reposo" })
            EngineHost.AddState(c, state, state == "Guardada" || state == "Reposo" ? 0.1f : 0.5f);
        EngineHost.AddBehaviour(c, new BehaviourCallbacks());
        EngineHost.AddTransition(c, "Guardada", "Pala_Desplegada", false, ("Type", If.Equals, 0f));
        EngineHost.AddTransition(c, "Guardada", "Puño", false, ("Type", If.Equals, 1f));
        EngineHost.AddTransition(c, "Guardada", "Bomba_Izq", false, ("Type", If.Equals, 2f), ("Left", If.If, 0f));
        EngineHost.AddTransition(c, "Guardada", "Bomba_Der", false, ("Type", If.Equals, 2f), ("Left", If.IfNot, 0f));
        EngineHost.AddTransition(c, "Guardada", "Misil", false, ("Type", If.Equals, 3f));
        EngineHost.AddTransition(c, "Guardada", "Platano", false, ("Type", If.Equals, 4f));
        EngineHost.AddTransition(c, "Pala_Desplegada", "Reposo", false, ("DetectedCar", If.If, 0f));
        EngineHost.AddTransition(c, "Pala_Desplegada", "Reposo", false, ("Type", If.Less, 0f));
        foreach (var state in new[] { "Puño", "Bomba_Izq", "Bomba_Der", "Misil", "Platano" }) EngineHost.AddTransition(c, state, "Reposo", true);
        EngineHost.AddTransition(c, "Reposo", "Guardada", true);
        return c;
    }

    // The race scene's share: the power-ups (two pick-ups, hidden away until placed, and the got-it and failed effects),
    // the music (two sources tagged Music, which the pause leaves playing), the sky with its sun, and on the HUD the
    // gadget button with an icon per gadget, the windscreen's crack and the damage panel.
    public static void Scene(Transform root, Transform ui, UserControl control, UserUI userUI)
    {
        var powerUps = Build.Add<RandomPowerUpMgr>("PowerUps", root);
        for (int i = 0; i < 2; i++)
        {
            var pickUp = Particles("PowerUp" + i, powerUps.transform);
            pickUp.transform.position = new Vector3(0f, -100f, 0f);
            powerUps.ps.Add(pickUp);
            powerUps.gettit.Add(Particles("GotIt" + i, powerUps.transform));
            powerUps.gettitError.Add(Particles("GotItError" + i, powerUps.transform));
        }

        var music = Build.Add<AudioCrossFade>("Music", root);
        music.Player1 = MusicSource("Player1", music.transform);
        music.Player2 = MusicSource("Player2", music.transform);
        Build.Add<SkyMgr>("Sky", root).light = Build.Add<Light>("Sun", root);

        var button = Build.Obj("Gadget", ui, typeof(RectTransform), typeof(Image)).AddComponent<MultiImageButton>();
        control.GadgetControl = control.gadgetButton = button;
        foreach (var name in System.Enum.GetNames(typeof(GadgetMgr.GADCHETS)))
        {
            var icon = Build.Image(name, button.transform).gameObject;
            icon.SetActive(false);
            control.Gadgets.Add(icon);
        }
        userUI.Cristal = Build.Image("Cristal", ui);
        var panel = Build.Add<DamageUIMgr>("DamagePanel", ui);
        panel.Chasis = Build.Image("Chasis", panel.transform);
        panel.Capo = Build.Image("Capo", panel.transform);
        panel.Parachoques = Build.Image("Parachoques", panel.transform);
        panel.TuboDeEscape = Build.Image("TuboDeEscape", panel.transform);
        panel.Cristal = Build.Image("Cristal", panel.transform);
    }

    static AudioSource MusicSource(string name, Transform parent)
    {
        var source = Build.Add<AudioSource>(name, parent);
        source.tag = "Music";
        return source;
    }

    // A piece's share: a reload point on each rail (mid-piece, along the rail), where the power-ups appear and a car
    // put back on the track lands; and its obstacles: on the long straight a wall across one rail (Walls keeps one of
    // the two); on the short one, boards of a fence and a sign at the road's edges, which a car on the rail beside them
    // brushes, and a snowman on the left rail.
    public static void Dress(GameObject piece, PIECES type)
    {
        var t = piece.transform;
        var track = piece.GetComponent<SceneTrack>();
        for (int rail = 1; rail <= 2; rail++)
        {
            Vector3 from = t.Find("C" + rail + "_1").localPosition, at = t.Find("C" + rail + "_2").localPosition, to = t.Find("C" + rail + "_3").localPosition;
            var point = Build.Obj("Reload" + rail, t).transform;
            point.localPosition = at;
            point.localRotation = Quaternion.LookRotation(to - from);
            track.OnProblemReloadTO.Add(point);
        }
        if (type == PIECES.RECTA_LARGA)
        {
            var walls = Build.Obj("Walls", t);
            foreach (var x in new[] { -1f, 1f })
                Warn(Obstacle("Wall", walls.transform, new Vector3(x, 0.8f, 8f), new Vector3(1.6f, 1.5f, 0.4f)), 8f).AddComponent<OnCollideSound>().sound = Sound("Crash");
            walls.AddComponent<Walls>();
        }
        else if (type == PIECES.RECTA_CORTA)
        {
            var fence = Build.Obj("Fence", t);
            foreach (var z in new[] { 3f, 6f }) Obstacle("Board", fence.transform, new Vector3(-2f, 0.7f, z), new Vector3(0.6f, 1f, 0.3f)).AddComponent<OnCollideDetach>();
            Obstacle("Sign", t, new Vector3(2f, 0.7f, 5f), new Vector3(0.6f, 1f, 0.3f)).AddComponent<OnCollideBreak>();
            var snowMan = Warn(Obstacle("SnowMan", t, new Vector3(-1f, 0.7f, 8f), new Vector3(0.8f, 1.2f, 0.8f)), 8f);
            snowMan.tag = "SnowMan";
            snowMan.GetComponent<Rigidbody>().isKinematic = false;
            snowMan.AddComponent<SnowMan>();
        }
    }

    // The zone before an obstacle on its rail, from the piece's start, at the height of a car's body: a computer driver
    // there changes rail (IADriver's obstacle sensors, SideSensor).
    static GameObject Warn(GameObject obstacle, float at)
    {
        var zone = Build.Obj("Sensor", obstacle.transform, typeof(BoxCollider));
        var box = zone.GetComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(obstacle.GetComponent<BoxCollider>().center.x, 0.9f - obstacle.transform.localPosition.y, -at / 2f);
        box.size = new Vector3(1.6f, 0.4f, at);
        zone.AddComponent<SideSensor>().mySide = box.center.x + obstacle.transform.localPosition.x < 0f ? SideSensor.SIDE.LEFT : SideSensor.SIDE.RIGHT;
        return obstacle;
    }

    // An obstacle: a box on OBSTACLE with a body that stays still until it is hit. Its origin is at the road's edge on
    // its rail's side, so that a computer driver tells which rail it blocks (IADriver.isObjectInSameRail).
    static GameObject Obstacle(string name, Transform parent, Vector3 center, Vector3 size)
    {
        float edge = Mathf.Sign(center.x) * 2f;
        var go = Box(name, parent, new Vector3(edge, center.y, center.z), size, "OBSTACLE");
        go.GetComponent<BoxCollider>().center = new Vector3(center.x - edge, 0f, 0f);
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        return go;
    }
}
