/*
 * Builds a scrolling list of circuit entries for the world named by GameInfo.SelectedWorld and
 * turns clicks on them into race setup. Awake caches the world table and the scroll start
 * position. Start creates one entry per level, and the first Update scrolls back near the last
 * picked entry using an index that OnClickButton saves in PlayerPrefs. Items and ButtonOrder are
 * filled together, with each entry's button as the key. Entries in the User Circuits world show a
 * bin button that deletes that circuit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircuitSelection : UIScreen
{
    public Text EmptyText;
    public Transform ToInstantiate;

    public Dictionary<string, WorldData> WorldData;

    /// <summary>
    /// Maps each entry's button to its CircuitItem; filled in PrepareScroll and read by both click
    /// handlers.
    /// </summary>
    public Dictionary<Button, CircuitItem> Items = new Dictionary<Button, CircuitItem>();

    /// <summary>
    /// Buttons in creation order, matching the order of the world's levels; the saved scroll index
    /// and the empty-text check both read this list.
    /// </summary>
    public List<Button> ButtonOrder = new List<Button>();
    public Transform ScrollParent;

    public UnblockNewWorld unblockNewWorld;

    GridLayoutGroup layout;
    Vector3 InitialPosition;

    protected override void Awake()
    {
        base.Awake();
        EmptyText.gameObject.SetActive(false);
        WorldData = GameDatabase.Singleton.WorldsDictionary;

        // Captured here so that PrepareScroll, which runs later from Start, can restore the
        // vertical start position.
        this.InitialPosition = ScrollParent.transform.position;

        this.layout = this.GetComponentInChildren<GridLayoutGroup>();

    }

    /// <summary>
    /// Makes the scroll restore in Update run only on the first frame.
    /// </summary>
    bool first = true;

    /// <summary>
    /// Shows the unlock popup at most once per world, because the PlayerPrefs key Name +
    /// "_Unblocked" is written before Show and later calls skip it. The first Show argument says
    /// whether another world follows; the second says whether the world's last level has any stars.
    /// </summary>
    public void CheckWorlds()
    {

        Dictionary<string, WorldData> myWorlds = GameDatabase.Singleton.WorldsDictionary;

        WorldData myWorld = myWorlds[GameSetup.Singleton.data.GameInfo.SelectedWorld];

        if (myWorld.IsBlockable)
        {
            if ( myWorld.GetStarsInWorld() >= myWorld.StarsToUnblockNextLevel  && PlayerPrefs.HasKey(myWorld.Name + "_Unblocked") ==false)
            {
                PlayerPrefs.SetInt(myWorld.Name + "_Unblocked", 1);
                unblockNewWorld.Show(!myWorld.IsLastWorld, myWorld.levels[myWorld.levels.Count - 1].GetStarsInLevel() > 0);
            }
            
        }
    }

    protected override void Start()
    {
        base.Start();

        this.PrepareScroll();

    }

    public override void OnShownEnter()
    {

        base.OnShownEnter();

        if (!GameSetup.MultiplayerMode)
        {
            MoneyUpdate.Singleton.Show(true);
            StarsUpdate.Singleton.Show(true);
        }

        CheckWorlds();
    }

    public override void OnHidingEnter()
    {

        if (!GameSetup.MultiplayerMode)
        {
            MoneyUpdate.Singleton.Show(false);
            StarsUpdate.Singleton.Show(false);
        }

        base.OnHidingEnter();
    }

    private void PrepareScroll()
    {
        // Keeps x and z but puts y back to the value captured in Awake.
        ScrollParent.transform.position =new Vector3(ScrollParent.position.x,this.InitialPosition.y,ScrollParent.position.z);
        this.Items.Clear();

        WorldData myWorld = this.WorldData[GameSetup.Singleton.data.GameInfo.SelectedWorld];
        foreach (CircuitsData circuit in myWorld.levels)
        {
            GameObject entry = GameObject.Instantiate(ToInstantiate).gameObject;

            Button button = entry.GetComponentInChildren<Button>();

            this.ButtonOrder.Add(button);
            entry.name = circuit.Name;

            entry.transform.SetParent(ScrollParent.transform);

            entry.transform.localPosition = Vector3.zero;


            var item = entry.GetComponent<CircuitItem>();
            this.Items.Add(button, item);
            // User circuit names are shown as typed, while other names are localization keys shown
            // upper-cased. OnClickBinButton relies on the raw name so it can match titles
            // case-insensitively.
            if (myWorld.Name != "User Circuits")
            {
                item.Title.text = LocalizationMgr.Singleton.GetLocalizatedKey(entry.name).ToUpper();
            }
            else
            {
                item.Title.text = entry.name;
            }

            // The mode description appears only outside multiplayer, only for worlds other than
            // User Circuits, and only once the world's stars reach this circuit's threshold;
            // otherwise it is hidden.
            if (!GameSetup.MultiplayerMode && circuit.myWorld.GetStarsInWorld() >= circuit.StarsToUnblock && myWorld.Name != "User Circuits")
            {
                item.Description.text = LocalizationMgr.Singleton.GetLocalizatedKey(circuit.GameMode.ToString());
        
            }
            else
            {
                item.Description.gameObject.SetActive(false);
            }

            item.SetNeedStars(circuit.StarsToUnblock);


            item.SetReward(circuit.Reward);
            item.SetNumberStars(circuit.GetStarsInLevel());
            item.SetBestTime(circuit.GetFormatedBestLapString());

            // For example, 12 stars in the world against a StarsToUnblock of 15 leaves the entry
            // blocked.
            item.SetAsUnBlocked(circuit.myWorld.GetStarsInWorld() >= circuit.StarsToUnblock );

            Button bin = item.bin;

            bin.gameObject.SetActive(GameSetup.Singleton.data.GameInfo.SelectedWorld == "User Circuits");


            if ( !string.IsNullOrEmpty(circuit.IconPath) )
            {
              
                    StartCoroutine(WorldSelection.LoadImage(circuit.IconPath, item.PhotoImage));
            }
            else
            {
                StartCoroutine(WorldSelection.LoadImage("Icons/BuilderIcon", item.PhotoImage));
            }

            // button is declared inside the loop, so each lambda captures its own entry's button.
            button.onClick.AddListener(() => { this.OnClickButton(button); });

            // The bin gets a listener only when it is active, which requires the User Circuits
            // world to be selected.
            if (bin.IsActive()) bin.onClick.AddListener(() => { OnClickBinButton(button); });

        }

    }

    protected override void Update()
    {
        base.Update();

        if (first)
        {
            ScrollParent.transform.localPosition = Vector3.zero;

            // Reads the same key that OnClickButton writes, for example "QUICK_RACE" + "User
            // Circuits" + "_Index", and falls back to 0 when nothing is saved.
            int index = PlayerPrefs.GetInt(GameSetup.GameMode.ToString() + GameSetup.Singleton.data.GameInfo.SelectedWorld + "_Index", 0);
            ScrollRect scrollRect = GameObject.FindObjectOfType<ScrollRect>();

        
            // Moves one entry past the saved one when possible: a saved 2 with 5 buttons gives 3,
            // while a saved 4 with 5 buttons stays 4.
            if (index + 1 < ButtonOrder.Count)
            {
                index = index + 1;
            }

           

            // With no buttons, index 0 fails this test and nothing scrolls. Only the computed x is
            // applied, and the content's y is set to 0.
            if (index < ButtonOrder.Count)
            {
                var buttonPosition = scrollRect.GetSnapToPositionToBringChildIntoView(ButtonOrder[index].transform.parent.GetComponent<RectTransform>());
                scrollRect.content.localPosition = new Vector3(buttonPosition.x, 0, 0);
            }

            first = false;
        }

        // Checked every frame so the empty message appears after the bin removes the last entry.
        EmptyText.gameObject.SetActive(ButtonOrder.Count ==  0);
    }
    private void OnClickBinButton(Button button)
    {
        // Compares lower-cased circuit names with the entry title and acts only on the first
        // match. It removes the button from ButtonOrder, removes the circuit through GameDatabase,
        // and destroys the entry object, which is the button's parent. If no name matches, nothing
        // changes.
        CircuitItem item = Items[button];
        WorldData myWorld = GameDatabase.Singleton.WorldsDictionary["User Circuits"];
        foreach (CircuitsData circuitData in myWorld.levels)
        {
            if (circuitData.Name.ToLower() == item.Title.text.ToLower())
            {
                ButtonOrder.Remove(button);
                GameDatabase.Singleton.RemoveUserCircuit(circuitData);
                Destroy(button.transform.parent.gameObject);
                return;
            }
        }
    }
    private void OnClickButton(Button button)
    {
        // Clicks on blocked entries do nothing.
        if (!Items[button].IsBlocked)
        {
            // The item's name is the entry object's name, which PrepareScroll set to the circuit
            // name, so OnQuickRaceSingle can use it as the CircuitsDictionary key.
            GameSetup.Singleton.data.GameInfo.SelectedCircuit = Items[button].name;
            GameSetup.Singleton.data.GameInfo.GameMode = GameInfo.GAMEMODE.MODE_NORMAL;

            switch (GameSetup.GameMode)
            {
                case GameSetup.GAME_MODE.QUICK_RACE:
                    OnQuickRaceSingle();
                    break;
                default:
                    Debug.Log("Not Supported.");
                    break;
            }

            // Saved even when the mode is unsupported; Update reads it back the next time this
            // screen starts.
            int index = this.ButtonOrder.IndexOf(button);
            //Store the position in the list
            PlayerPrefs.SetInt(GameSetup.GameMode.ToString() + GameSetup.Singleton.data.GameInfo.SelectedWorld + "_Index",index);
        }

    }

    public void OnPressEdit()
    {
        PlayerPrefs.SetString("NextScreen", "CircuitSelection");
        ScreenMgr.LoadScreen("EditPlayer");
    }
    void OnQuickRaceSingle()
    {
        // Replaces the MODE_NORMAL set in OnClickButton with the circuit's own game mode.
        GameSetup.Singleton.data.GameInfo.GameMode = GameDatabase.Singleton.CircuitsDictionary[GameSetup.Singleton.data.GameInfo.SelectedCircuit].GameMode;
        if (!GameSetup.MultiplayerMode)
        {
            // NextScreen brings the player back to this list after the race.
            PlayerPrefs.SetString("NextScreen", "CircuitSelection");
            GameDatabase.GenerateRace();        
        }
        else
        {
            ScreenMgr.LoadScreen("Multiplayer_Server");
        }
    }


    public void OnPressBack()
    {
        ScreenMgr.LoadScreen("WorldSelection");
    }


   
}
