using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.IO;

/// <summary>
/// Reading Singleton builds the shared instance: it finds the component in the scene, swaps in the
/// user circuits saved in PlayerPrefs, then indexes worlds, circuits, players and cars by name. The
/// static race helpers then read these tables together with GameSetup to assign cars, player models
/// and paint to each racer before loading the race scene.
/// </summary>
public class GameDatabase : MonoBehaviour {

	protected static GameDatabase _Singleton;
	public static string StreamingAssetsID="streammingAssets://";
	public List<WorldData> WorldData = new List<WorldData>();
	public List<PlayerData> Players = new List<PlayerData>();
	public List<CarData> Cars = new List<CarData>();
	/// <summary>
	/// These dictionaries are rebuilt from the lists by InitDicts and keep the first entry for each
	/// name.
	/// </summary>
	public Dictionary<string, WorldData> WorldsDictionary = new Dictionary<string,WorldData>();
	public Dictionary<string, CircuitsData> CircuitsDictionary = new Dictionary<string, CircuitsData>();
	public Dictionary<string, PlayerData> PlayersDict = new Dictionary<string, PlayerData>();
	public Dictionary<string, CarData> CarsDict = new Dictionary<string, CarData>();

	/// <summary>
	/// A car is listed when its MenuPrefabPath, without folder or extension, is in UnblockedCars,
	/// so "Cars/Red.prefab" matches the entry "Red".
	/// </summary>
	public List<CarData> AvailableCars{
		get{ 
			List<CarData> retValue = new List<CarData> ();
			for(int i=0;i<Cars.Count;i++){
				string carPrefabPath = Cars [i].MenuPrefabPath;
				carPrefabPath = Path.GetFileNameWithoutExtension (carPrefabPath);
				if (GameSetup.Singleton.data.Settings.userData.UnblockedCars.IndexOf(carPrefabPath) >= 0) {
					retValue.Add (Cars [i]);
				}
			}
			return retValue;
		}
	}

	/// <summary>
	/// Gives the share of stars earned, counting three per circuit: two circuits with four stars
	/// give 4/6, about 0.67. With no circuits both counts are zero and the float division yields
	/// NaN.
	/// </summary>
	public float GetLevel()
	{
		int totalStar = 0;
		int starsUnlocked = 0;
		foreach (string key in CircuitsDictionary.Keys) {
			starsUnlocked += CircuitsDictionary [key].GetStarsInLevel ();
			totalStar += 3;
		}
		return(float)starsUnlocked / totalStar;
	}

	public  static GameDatabase Singleton
	{
		get{
			// User circuits must load before InitDicts, because loading replaces the user world
			// object and the dictionaries must point at the replacement.
			if (_Singleton == null)
			{
				_Singleton = GameObject.FindObjectOfType<GameDatabase> ();
				_Singleton.LoadUserCircuitsFromPlayerPrefs ();
				_Singleton.InitDicts ();
			} 
			return _Singleton;
		}

		set {
			// Only a first assignment loads and indexes the data; a later assignment just swaps
			// the instance.
			if (_Singleton == null) {
				value.LoadUserCircuitsFromPlayerPrefs ();
				value.InitDicts ();
			}
			_Singleton = value;
		}
	}

	void InitDicts()
	{
		//Clear
		WorldsDictionary.Clear ();
		PlayersDict.Clear ();
		CarsDict.Clear ();
		CircuitsDictionary.Clear ();

		//Connect Worlds
		for (int i = 0; i < WorldData.Count; i++) {
			// Each world records the name of the world before it, and each circuit records its own
			// world's name; the first world's pWorld is left as it was.
			if (i > 0) {
				WorldData [i].pWorld = WorldData [i - 1].Name;
			} 

			for (int j = 0; j < WorldData [i].levels.Count; j++) {
				WorldData [i].levels [j].mWorld = WorldData [i].Name;
			}
		}

		// Fill Dictionary WorldsDictionary
		foreach (var world in WorldData) {
			// A duplicate world name is logged and skipped, and its circuits are then not indexed
			// either.
			if (!WorldsDictionary.ContainsKey(world.Name)) {
				WorldsDictionary.Add(world.Name, world);
				foreach (var circuit in world.levels) {
					if (!CircuitsDictionary.ContainsKey(circuit.Name)) {
						CircuitsDictionary.Add(circuit.Name, circuit);
					}
					else {
						Debug.Log("ERROR IN CIRCUITS DICT");
					}
				}
			}
			else {
				Debug.Log("ERROR IN WORLDS DICT");
			}
		}

		// Fill Dictionary PlayersDict
		foreach(PlayerData playerData in Players)
		{
			if (!PlayersDict.ContainsKey (playerData.Name))
				PlayersDict.Add (playerData.Name, playerData);
			else {
				Debug.Log("ERROR IN PLAYERS DICT");
			}
		}

		// Fill Dictionary CarsDict
		foreach(CarData carData in Cars)
		{
			if (!CarsDict.ContainsKey (carData.Name))
				CarsDict.Add (carData.Name, carData);
			else {
				Debug.Log("ERROR IN CARS DICT");
			}
		}
	}
		
	void Awake () {
		// Reading Singleton here runs the getter, which already finds and initializes an instance
		// when none is set.
		if (Singleton == null)
			Singleton = this;
		Debug.Log (Application.persistentDataPath);
	}

	public static string GetFileName(string file)
	{        
		string fileName = file;
		if (fileName.Contains (StreamingAssetsID)) {
			fileName = fileName.Replace (StreamingAssetsID, Application.streamingAssetsPath + "/");
		} 
		return fileName;
	}

	public static string GetSelectedCircuitPath()
	{
		// Throws KeyNotFoundException if the selected circuit name is not in the dictionary.
		string filePath = GameDatabase.Singleton.CircuitsDictionary [GameSetup.Singleton.data.GameInfo.SelectedCircuit].CircuitPath;
		return GetFileName(filePath);
	}

	public static void SetRandomPlayers()
	{
		for (int i = 0; i < GameSetup.Singleton.data.GameInfo.players.Count; i++) {
			Player player =  GameSetup.Singleton.data.GameInfo.players[i];
			// Integer Random.Range excludes the maximum, so indexes fall in 0 to Count - 1.
			int randCar = UnityEngine.Random.Range (0, GameDatabase.Singleton.Cars.Count);
			int randPlayer = UnityEngine.Random.Range (0, GameDatabase.Singleton.Players.Count);
			player.CarModel = randCar;
			player.PlayerModel = randPlayer;
			player.PlayerClass = Player.PLAYER_CLASS.IA;
			player.paintData.GenerateRandom ();
		}
	}

	public static void SetRandomPlayersData() 
	{
		// In debug mode the other racers keep their current setup and only the human slot below is
		// assigned.
		if (!GameSetup.Singleton.data.GameInfo.debug) {
			SetRandomPlayers ();
		}

		// One random slot becomes the human racer, taking the saved player model, car and paint.
		int rand = UnityEngine.Random.Range (0, GameSetup.Singleton.data.GameInfo.players.Count);
		Player player = GameSetup.Singleton.data.GameInfo.players [rand];

		player.PlayerModel = GameSetup.Singleton.data.Settings.userData.PlayerData.PlayerID;
		player.CarModel = GameSetup.Singleton.data.Settings.userData.PlayerData.CarID;
		player.PlayerClass = Player.PLAYER_CLASS.HUMAN;

		player.paintData.Copy (GameSetup.Singleton.data.Settings.userData.PlayerData.paintData);
	}

	public static void SetRandomPlayersDataWithDifferentRacers() 
	{
		int rand = UnityEngine.Random.Range (0, GameSetup.Singleton.data.GameInfo.players.Count);
		Player player = GameSetup.Singleton.data.GameInfo.players [rand];

		player.PlayerModel = GameSetup.Singleton.data.Settings.userData.PlayerData.PlayerID;
		player.CarModel = GameSetup.Singleton.data.Settings.userData.PlayerData.CarID;
		player.PlayerClass = Player.PLAYER_CLASS.HUMAN;
		player.paintData.Copy (GameSetup.Singleton.data.Settings.userData.PlayerData.paintData);

		// Model ids 0 to 3 form a pool without the user's model, and each AI slot takes and
		// removes the head, so no two racers share a player model.
		List<int> notUserplayerIndxs = new List<int>{ 0, 1, 2, 3 };
		notUserplayerIndxs.Remove (player.PlayerModel);
		notUserplayerIndxs.Shuffle ();

		for (int i = 0; i < GameSetup.Singleton.data.GameInfo.players.Count; i++) {
			if (rand != i) {
				player = GameSetup.Singleton.data.GameInfo.players [i];
				int randCar = UnityEngine.Random.Range (0, GameDatabase.Singleton.Cars.Count);
				int randPlayer = notUserplayerIndxs[0];
				notUserplayerIndxs.RemoveAt (0);
				notUserplayerIndxs.Shuffle ();
				player.CarModel = randCar;
				player.PlayerModel = randPlayer;
				player.PlayerClass = Player.PLAYER_CLASS.IA;
				player.paintData.GenerateRandom ();
			}
		}
	}

	public static void  GenerateRace()
	{
		// In debug mode the racer setup is left unchanged before the scene loads.
		if (!GameSetup.Singleton.data.GameInfo.debug) {
			SetRandomPlayersDataWithDifferentRacers ();
		}

		GameSetup.Singleton.data.GameInfo.EditorMode = false;
		GameObject.FindObjectOfType<LoadingScreen> ().Load ("Editor", true);
	}

	/// <summary>
	/// Only the top directory is listed, and the extension match is exact and includes the dot.
	/// </summary>
	public static List<string> GetFilesInDir(string path, string ext = ".circuit" )
	{
		List<string> retValue = new List<string> ();
		DirectoryInfo info = new DirectoryInfo (path);
		FileInfo[] fileInfo = info.GetFiles ();

		foreach (FileInfo file in fileInfo)
		{
			if (file.Extension == ext) {
				retValue.Add (file.FullName);
				Debug.Log (file.FullName);
			}
		}
		return retValue;
	}

	public void AddUserCircuit(CircuitsData circuit)
	{
		// The indexer throws if "User Circuits" is missing, so the null check only catches a null
		// value stored under that key.
		WorldData userWorldData = WorldsDictionary ["User Circuits"];
		if (userWorldData != null) {

			if (userWorldData.levels == null) {
				userWorldData.levels = new List<CircuitsData> ();
			}

			userWorldData.levels.Add (circuit);

			// The circuit joins the user world even when its name is already taken; the dictionary
			// then keeps the earlier circuit.
			if (!CircuitsDictionary.ContainsKey (circuit.Name))
				CircuitsDictionary.Add (circuit.Name, circuit);

			SaveUserCircuits ();
		}
	}

	void SaveUserCircuits()
	{
		// The whole user world is stored as one JSON string, which LoadUserCircuitsFromPlayerPrefs
		// reads back on the next startup.
		string jsonString =  JsonUtility.ToJson (WorldsDictionary ["User Circuits"]);
		PlayerPrefs.SetString ("UserCircuits", jsonString);
	}

	public void RemoveUserCircuit(CircuitsData circuit)
	{
		if (circuit == null)
			return;

		// The path is used as stored, without going through GetFileName.
		string filePath = circuit.CircuitPath;
		if (File.Exists (filePath)) {
			File.Delete (filePath);
		}
		// Its name is free again, for a circuit saved under it later.
		if (CircuitsDictionary.ContainsKey (circuit.Name) && CircuitsDictionary [circuit.Name] == circuit)
			CircuitsDictionary.Remove (circuit.Name);
		WorldsDictionary ["User Circuits"].levels.Remove(circuit);
		SaveUserCircuits ();
	}

	WorldData GetUserWorldData()
	{
		for (int i = 0; i < WorldData.Count; i++) {
			if (WorldData [i].Name == "User Circuits") {
				return WorldData [i];
			}
		}
		return null;
	}

	protected void LoadUserCircuitsFromPlayerPrefs ()
	{
		// A missing key returns an empty string, so the user world from the scene is kept.
		string jsonString = PlayerPrefs.GetString ("UserCircuits");
		if (!string.IsNullOrEmpty (jsonString)) {

			WorldData worldData = GetUserWorldData ();
			int worldIndex = WorldData.IndexOf (worldData);
			// The saved world takes the place of the scene entry in the list, and its description
			// is set again after loading.
			WorldData [worldIndex] = JsonUtility.FromJson<WorldData> (jsonString);
			WorldData [worldIndex].Description = "Play to your own created circuits!";
		}
	}
}
