using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Builds the circuit of the "Editor" scene piece by piece from the catalogue and, outside the
/// editor, sets up the race: loads the selected circuit, puts the racers on the start points and
/// starts them once the scene is shown; at the player's finish and the race's end it keeps the
/// results and goes back to the menu.
/// </summary>
public class SceneCreator : MonoBehaviour
{
    /// <summary>
    /// Circuit files store these as numbers, so new values go at the end.
    /// </summary>
    public enum PIECES
    {
        SALIDA,
        META,
        RECTA_CORTA,
        RECTA_LARGA,
        RECTA_BIFURCACION,
        RECTA_VACIO,
        RECTA_ELEVACION,
        RECTA_BAJADA,
        CURVA_DER,
        CURVA_IZQ,
        CURVA_LARGA_DER,
        CURVA_LARGA_IZQ
    }

    /// <summary>
    /// Piece catalogue: each type with the SceneTrack prefab that is instantiated for it.
    /// </summary>
    public List<TrackItem> EditorTracks = new List<TrackItem>();
    public Dictionary<PIECES, TrackItem> EditorTracksDictionary = new Dictionary<PIECES, TrackItem>();

    /// <summary>
    /// The circuit in order. The first entry is the start piece (SALIDA) that the scene holds; it is
    /// never removed, and circuit files skip it when loading.
    /// </summary>
    public List<SceneTrack> Scene = new List<SceneTrack>();
    /// <summary>
    /// The last piece: the next one is linked to it.
    /// </summary>
    public SceneTrack CurrentTrack;
    /// <summary>
    /// True when the end of the last piece meets the start of the first.
    /// </summary>
    public bool IsLooped;

    public AmbientMgr AmbMgr;
    public Animator Building;

    /// <summary>
    /// Grid places, one per entry of GameInfo.players.
    /// </summary>
    public List<Transform> StartPoints = new List<Transform>();

    /// <summary>
    /// Paints the racers' cars with their CarPaintData, as in EditPlayer.
    /// </summary>
    public Material CarPaintingMaterial;

    /// <summary>
    /// The editor's buttons and name field, shown only in editor mode.
    /// </summary>
    public GameObject EditorPanel;
    public InputField CircuitName;
    /// <summary>
    /// Pieces asked of SaveCircuit.CreateRandomCircuit for a race without a circuit file.
    /// </summary>
    public int RandomCircuitPieces = 12;

    bool circuitLoaded;

    /// <summary>
    /// Each racer's follower and its index in GameInfo.players (its classification ID in a league).
    /// </summary>
    Dictionary<TrackFollower, int> racers = new Dictionary<TrackFollower, int>();
    PositionMgr positionMgr;

    void Awake()
    {
        foreach (TrackItem item in EditorTracks)
        {
            EditorTracksDictionary[item.PieceType] = item;
        }
        CurrentTrack = Scene[Scene.Count - 1];
        AmbMgr = FindObjectOfType<AmbientMgr>();

        GameInfo info = GameSetup.Singleton.data.GameInfo;
        EditorPanel.SetActive(info.EditorMode);
        // Single player racers are created at once, so the scripts that collect the cars in their
        // Awake can find them. In multiplayer they come through the network manager (Start).
        if (!info.EditorMode && !GameSetup.MultiplayerMode)
        {
            for (int i = 0; i < info.players.Count; i++)
            {
                GameObject car = null;
                GameObject model = null;
                CreateSinglePlayer(ref car, ref model, transform, info.players[i], i, this);
            }
        }
    }

    void Start()
    {
        if (GameSetup.Singleton.data.GameInfo.EditorMode)
        {
            return;
        }

        if (GameSetup.MultiplayerMode)
        {
            StartCoroutine(PrepareMultiplayerRace());
        }
        else
        {
            StartCoroutine(PrepareRace());
        }
    }

    IEnumerator PrepareRace()
    {
        GameInfo info = GameSetup.Singleton.data.GameInfo;
        AutomaticDriver local = null;
        foreach (AutomaticDriver driver in FindObjectsOfType<AutomaticDriver>())
        {
            if (driver.Class == Player.PLAYER_CLASS.HUMAN)
            {
                local = driver;
            }
        }
        FindObjectOfType<UserControl>().AssignDriver(local);

        OnLoadCircuit(info.SelectedCircuit);
        while (!circuitLoaded || !SceneShown())
        {
            yield return null;
        }

        StartRace();
    }

    /// <summary>
    /// Each peer asks for the racers it owns once its player has passed the loading screen (a client
    /// also once the host has said that it gives cars): its human, and on the host also the computer
    /// ones. The host loads the circuit and tells the clients which one to load.
    /// </summary>
    IEnumerator PrepareMultiplayerRace()
    {
        GameInfo info = GameSetup.Singleton.data.GameInfo;
        MyNetworkManager network = FindObjectOfType<MyNetworkManager>();
        network.CreateOnLobbyPlayer = false;
        // StartGame made every client not ready: each other copy is ready again here, and once all are, the host
        // tells them that it gives cars now; before, a client's request would be answered with a lobby player.
        while (NetworkServer.active && NetworkServer.connections.Any(conn => conn != null && conn.hostId != -1 && !conn.isReady))
        {
            yield return null;
        }
        if (NetworkServer.active)
        {
            FindObjectsOfType<NetworkInLobbyPlayer>().First(player => player.isLocalPlayer).CmdServerInCreator();
        }
        while (!SceneShown() || !(NetworkServer.active || NetworkInLobbyPlayer.inCreator))
        {
            if (!NetworkServer.active && !ClientScene.ready)
            {
                ClientScene.Ready(network.client.connection);
            }
            yield return null;
        }
        NetworkInLobbyPlayer.inCreator = false;

        for (int i = 0; i < info.players.Count; i++)
        {
            Player player = info.players[i];
            if (player.PlayerClass == Player.PLAYER_CLASS.HUMAN || (NetworkServer.active && player.PlayerClass == Player.PLAYER_CLASS.IA))
            {
                MyNetworkManager.SMS sms = new MyNetworkManager.SMS();
                sms.Player = player;
                sms.index = i;
                ClientScene.AddPlayer(network.client.connection, network.GetNextIndex(), sms);
            }
        }

        while (NetworkPlayer.LocalPlayer == null)
        {
            yield return null;
        }
        FindObjectOfType<UserControl>().AssignDriver(NetworkPlayer.LocalPlayer.driver);

        // The clients are told once every racer is here: each client is ready by then (it asked for
        // its racer), so the message reaches it.
        if (NetworkServer.active)
        {
            OnLoadCircuit(info.SelectedCircuit);
            while (FindObjectsOfType<NetworkPlayer>().Length < info.players.Count)
            {
                yield return null;
            }
            NetworkPlayer.LocalPlayer.CmdOnLoadCircuit(info.SelectedCircuit);
        }

        // Every racer is here and every peer has left its loading screen.
        bool allOut = false;
        while (!circuitLoaded || !allOut)
        {
            yield return null;
            NetworkPlayer[] players = FindObjectsOfType<NetworkPlayer>();
            allOut = players.Length == info.players.Count;
            foreach (NetworkPlayer player in players)
            {
                allOut = allOut && player.LoadingScreenOut;
            }
        }

        StartRace();
    }

    bool SceneShown()
    {
        BaseScene bs = FindObjectOfType<BaseScene>();
        return bs != null && bs.activated;
    }

    void StartRace()
    {
        FindObjectOfType<Perception>().Init();
        positionMgr = FindObjectOfType<PositionMgr>();
        positionMgr.Init();
        positionMgr.OnFinishCar += OnFinishCar;
        positionMgr.OnRaceFinish += OnRaceFinish;

        foreach (SceneTrack track in Scene)
        {
            track.EnableBodies();
        }
        foreach (AutomaticDriver driver in FindObjectsOfType<AutomaticDriver>())
        {
            driver.activated = true;
        }
        positionMgr.RaceStarted = true;
    }

    void OnDestroy()
    {
        if (positionMgr != null)
        {
            positionMgr.OnFinishCar -= OnFinishCar;
            positionMgr.OnRaceFinish -= OnRaceFinish;
        }
    }

    /// <summary>
    /// The player's finish: keeps the best lap, saves the car's damage, gives the circuit's stars
    /// (by place, or those the HUD lit on the player's row in the modes with goals) and shows its
    /// reward when the stars earn it.
    /// </summary>
    void OnFinishCar(PositionMgr position, TrackFollower follower)
    {
        if (follower != position.driver.follower)
        {
            return;
        }
        // The garage shows the damage the race left.
        position.driver.GetComponentInChildren<LoadSaveCar>().SaveCar();
        GameInfo info = GameSetup.Singleton.data.GameInfo;
        // A league day of "Random Circuits" races a generated circuit, which keeps no results.
        if (info.SelectedCircuit == null)
        {
            return;
        }
        CircuitsData circuit = GameDatabase.Singleton.CircuitsDictionary[info.SelectedCircuit];
        float bestLap = position.GetBestLapTime(follower);
        if (bestLap < circuit.GetBestLap())
        {
            circuit.SetBestLap(bestLap);
        }

        int place = position.GetMyPosition();
        int stars = place <= 3 ? 4 - place : 0;
        if (info.GameMode == GameInfo.GAMEMODE.MODE_TIME_TRIAL || info.GameMode == GameInfo.GAMEMODE.MODE_KILL_TO_SNOWMAN)
        {
            StarsTransforms row = position.Stars[place - 1];
            stars = (row.star1.gameObject.activeSelf ? 1 : 0) + (row.star2.gameObject.activeSelf ? 1 : 0) + (row.star3.gameObject.activeSelf ? 1 : 0);
        }
        if (circuit.SetStarsInLevel(stars) && !string.IsNullOrEmpty(circuit.Reward.ExtraValue))
        {
            Rewards.Singleton.LoadReward(circuit.Reward);
            Rewards.Singleton.Show(true);
            Rewards.Singleton.OnShownEvent += OnRewardShown;
        }
    }

    void OnRewardShown(SystemWindow window)
    {
        window.OnShownEvent -= OnRewardShown;
        Rewards.Singleton.ShowReward();
        Invoke("EndAfterReward", 5f);
    }

    /// <summary>
    /// The reward stops every car, so the race ends once the reward has been seen, unless the last
    /// cars have crossed the line meanwhile (PositionMgr disables itself at the end).
    /// </summary>
    void EndAfterReward()
    {
        if (positionMgr.enabled)
        {
            positionMgr.ForceEnd();
        }
    }

    /// <summary>
    /// The race's end: in a league each racer gets points by arrival order (as many as there are
    /// racers for the first, one fewer for each place after) and the day advances. Then back to
    /// the main menu, which opens the screen NextScreen names (the circuit list or the league; in
    /// a LAN race each copy's lobby, as the pause screen's way back names it).
    /// </summary>
    void OnRaceFinish(PositionMgr position)
    {
        if (GameSetup.MultiplayerMode)
        {
            PlayerPrefs.SetString("NextScreen", NetworkServer.active ? "Multiplayer_Server" : "Multiplayer_Client");
        }
        else if (GameSetup.GameMode == GameSetup.GAME_MODE.TOURNAMENT_MODE)
        {
            Tournament tournament = GameSetup.Singleton.data.Settings.userData.Tournament;
            for (int i = 0; i < position.arrivedCars.Count; i++)
            {
                tournament.SetPointsToPlayer(racers[position.arrivedCars[i]], racers.Count - i);
            }
            tournament.AdvanceDay();
            GameSetup.Singleton.Save();
        }
        FindObjectOfType<LoadingScreen>().Load("MainMenu", false);
    }

    /// <summary>
    /// Loads the circuit of that name (a key of GameDatabase.CircuitsDictionary). Built-in circuits
    /// are read from StreamingAssets, user circuits from their file on disk.
    /// </summary>
    public void OnLoadCircuit(string name)
    {
        // The "Random Circuits" world and a league day with no circuit race a generated one.
        if (name == null || GameSetup.Singleton.data.GameInfo.SelectedWorld == "Random Circuits")
        {
            StartCoroutine(SaveCircuit.CreateRandomCircuit(RandomCircuitPieces, this, OnCircuitLoaded));
            return;
        }
        string path = GameDatabase.Singleton.CircuitsDictionary[name].CircuitPath;
        bool persistent = !path.Contains(GameDatabase.StreamingAssetsID);
        StartCoroutine(SaveCircuit.LoadFile(this, GameDatabase.GetFileName(path), OnCircuitLoaded, persistent));
    }

    void OnCircuitLoaded(string filename)
    {
        circuitLoaded = true;
    }

    /// <summary>
    /// Instantiates the catalogue piece of that type and links it after the last piece.
    /// </summary>
    /// <param name="pieceType">A PIECES name</param>
    /// <param name="ignoreDelay">Show the piece at once instead of after 0.2 s</param>
    /// <param name="index">Place of the piece in the circuit file, the same on every peer</param>
    public SceneTrack CreatePiece(string pieceType, bool ignoreDelay, int index)
    {
        PIECES type = (PIECES)Enum.Parse(typeof(PIECES), pieceType);
        SceneTrack track = Instantiate(EditorTracksDictionary[type].Track, transform);
        track.Type = type;
        if (track.netPiece != null)
        {
            track.netPiece.NetworkIndex = index;
        }

        CurrentTrack.LinkPiece(track, ignoreDelay);
        Scene.Add(track);
        CurrentTrack = track;
        UpdateLooped();
        return track;
    }

    /// <summary>
    /// Removes the last piece; the start piece stays, and so does a race's circuit once loaded
    /// (what lands on its last piece, a thrown driver or a banana, takes nothing off).
    /// </summary>
    public void RemoveLastPiece()
    {
        if (Scene.Count <= 1 || circuitLoaded)
        {
            return;
        }

        SceneTrack last = Scene[Scene.Count - 1];
        Scene.RemoveAt(Scene.Count - 1);
        Destroy(last.gameObject);
        CurrentTrack = Scene[Scene.Count - 1];
        UpdateLooped();
    }

    public void RemoveAllCircuit()
    {
        while (Scene.Count > 1)
        {
            RemoveLastPiece();
        }
    }

    /// <summary>
    /// The editor's piece buttons: adds the piece after the last one.
    /// </summary>
    public void AddPiece(string pieceType)
    {
        CreatePiece(pieceType, false, Scene.Count);
    }

    /// <summary>
    /// The editor's Save button: a closed circuit goes to a file in persistentDataPath under the
    /// typed name and joins the "User Circuits" world.
    /// </summary>
    public void SaveUserCircuit()
    {
        if (!IsLooped)
        {
            return;
        }

        string path = Path.Combine(Application.persistentDataPath, CircuitName.text + ".circuit");
        SaveCircuit.SaveToFile(path, Scene, AmbMgr.currentIndex);
        GameDatabase.Singleton.AddUserCircuit(new CircuitsData { Name = CircuitName.text, CircuitPath = path, mWorld = "User Circuits", Reward = new RewardData() });
    }

    void UpdateLooped()
    {
        // The same test SaveCircuit.CreateRandomCircuit uses to close a circuit.
        IsLooped = Scene.Count > 1 && (Scene[0].PrevNode.position - CurrentTrack.NextNode.position).sqrMagnitude < 0.1f;
    }

    /// <summary>
    /// Makes a racer of a car and its driver model: instantiates them from the GameDatabase prefabs
    /// when they are null (the network manager passes them already spawned), paints and damages the
    /// car as the player left it, seats the driver and puts the car on its start point.
    /// </summary>
    public static void CreateSinglePlayer(ref GameObject car, ref GameObject model, Transform parent, Player player, int index, SceneCreator creator)
    {
        CarData carData = GameDatabase.Singleton.Cars[player.CarModel];
        PlayerData playerData = GameDatabase.Singleton.Players[player.PlayerModel];
        if (car == null)
        {
            car = Instantiate(Resources.Load<GameObject>(carData.PrefabPath));
        }
        if (model == null)
        {
            model = Instantiate(Resources.Load<GameObject>(playerData.PrefabPath));
        }

        Transform start = creator.StartPoints[index];
        car.transform.parent = parent;
        car.transform.position = start.position;
        car.transform.rotation = start.rotation;

        // Painted before the driver sits in, so the paint does not reach the driver.
        PaintCar(car.transform, carData, player.paintData, creator.CarPaintingMaterial);

        LoadSaveCar damage = car.GetComponentInChildren<LoadSaveCar>();
        if (damage != null)
        {
            if (!string.IsNullOrEmpty(player.damageData))
            {
                damage.LoadFromString(player.damageData);
            }
            else if (player.PlayerClass == Player.PLAYER_CLASS.HUMAN)
            {
                // The user's own car keeps the damage saved from the garage.
                damage.LoadCar();
            }
        }

        AutomaticDriver driver = car.GetComponent<AutomaticDriver>();
        creator.racers[driver.follower] = index;
        driver.Class = player.PlayerClass;
        driver.IsHuman = player.PlayerClass != Player.PLAYER_CLASS.IA && player.PlayerClass != Player.PLAYER_CLASS.IA_ONLINE;
        foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/Nueva/Race"))
        {
            if (sprite.name == playerData.sprite)
            {
                driver.MySprite = sprite;
                break;
            }
        }

        RagdollMgr ragdoll = model.GetComponent<RagdollMgr>();
        ragdoll.Parent = driver.Chair;
        driver.ragdoll = ragdoll;
        driver.SitPlayer();
        driver.OnAttachedDriver();

        driver.SetReload(start.position, start.rotation, 0);
    }

    static void PaintCar(Transform car, CarData carData, CarPaintData data, Material paintingMaterial)
    {
        Renderer[] renderers = car.GetComponentsInChildren<Renderer>();
        Texture2D source = renderers[0].material.mainTexture as Texture2D;
        paintingMaterial.SetTexture("_SecTex", Resources.Load<Texture2D>(carData.MapPath));
        Texture2D skin = PaintUtils.GenerateCarPaintedTexture(source, source.width, source.height, paintingMaterial, data);

        string carName = Path.GetFileNameWithoutExtension(carData.PrefabPath);
        foreach (Renderer r in renderers)
        {
            if (r.sharedMaterial != null && r.sharedMaterial.mainTexture != null && r.sharedMaterial.mainTexture.name.Contains(carName))
            {
                r.material.mainTexture = skin;
            }
        }
    }
}
