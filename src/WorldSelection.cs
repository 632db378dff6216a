using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the worlds of the game database as buttons with their lock state. Picking an unlocked
/// world stores it as the selected world and opens the next screen for the game mode chosen in the
/// main menu (or in the lobby): the circuit list for a quick race, the league for a tournament.
/// </summary>
public class WorldSelection : UIScreen
{
    /// <summary>
    /// The entry prefab: a CircuitItem on the root and the main Button as a child.
    /// </summary>
    public Transform ToInstantiate;
    public Transform ScrollParent;

    /// <summary>
    /// Maps each world button to its world so the click handler knows which one was picked.
    /// </summary>
    private Dictionary<Button, WorldData> Items = new Dictionary<Button, WorldData>();

    protected override void Start()
    {
        base.Start();

        this.PrepareScroll();
    }

    /// <summary>
    /// Loads a sprite from Resources (for example "Icons/BuilderIcon") into the image.
    /// </summary>
    public static IEnumerator LoadImage(string path, Image image)
    {
        ResourceRequest request = Resources.LoadAsync<Sprite>(path);
        while (!request.isDone)
        {
            yield return null;
        }

        image.sprite = request.asset as Sprite;
    }

    /// <summary>
    /// A world stays locked until the world before it, when that one gates the next (blockable and
    /// not the last), holds StarsToUnblockNextLevel stars: the same rule that CircuitSelection
    /// uses to announce a new world.
    /// </summary>
    private static bool IsLocked(WorldData world)
    {
        WorldData prev = world.PrevWorld;
        return prev != null && prev.IsBlockable && !prev.IsLastWorld && prev.GetStarsInWorld() < prev.StarsToUnblockNextLevel;
    }

    private void PrepareScroll()
    {
        this.Items.Clear();

        foreach (WorldData world in GameDatabase.Singleton.WorldData)
        {
            GameObject entry = GameObject.Instantiate(ToInstantiate).gameObject;
            entry.name = world.Name;
            entry.transform.SetParent(ScrollParent.transform);
            entry.transform.localPosition = Vector3.zero;

            Button button = entry.GetComponentInChildren<Button>();
            CircuitItem item = entry.GetComponent<CircuitItem>();
            this.Items.Add(button, world);

            item.Title.text = LocalizationMgr.Singleton.GetLocalizatedKey(world.Name);
            item.Description.text = LocalizationMgr.Singleton.GetLocalizatedKey(world.Description);
            item.bin.gameObject.SetActive(false);

            bool locked = IsLocked(world);
            if (locked)
            {
                item.SetNeedStars(world.PrevWorld.StarsToUnblockNextLevel);
            }
            item.SetAsUnBlocked(!locked);

            if (!string.IsNullOrEmpty(world.IconPath))
            {
                StartCoroutine(LoadImage(world.IconPath, item.PhotoImage));
            }

            button.onClick.AddListener(() => { this.OnClickButton(button); });
        }
    }

    private void OnClickButton(Button button)
    {
        WorldData world = Items[button];
        // Locked worlds ignore clicks.
        if (IsLocked(world))
        {
            return;
        }

        GameSetup.Singleton.data.GameInfo.SelectedWorld = world.Name;

        switch (GameSetup.GameMode)
        {
            case GameSetup.GAME_MODE.QUICK_RACE:
                ScreenMgr.LoadScreen("CircuitSelection");
                break;
            case GameSetup.GAME_MODE.TOURNAMENT_MODE:
                // The lobby has no league screen: the host goes back to it with the world chosen.
                ScreenMgr.LoadScreen(GameSetup.MultiplayerMode ? "Multiplayer_Server" : "TournamentScreen");
                break;
            default:
                Debug.Log("Not Supported.");
                break;
        }
    }

    /// <summary>
    /// Back to the lobby (kept alive while this screen is open) in multiplayer, else to the main
    /// menu.
    /// </summary>
    public void OnPressBack()
    {
        ScreenMgr.LoadScreen(GameSetup.MultiplayerMode ? "Multiplayer_Server" : "MainMenu");
    }
}
