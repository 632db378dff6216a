/*
 * Shows the league table between races. Start finds the LocalizationMgr and calls Initialize,
 * which reuses the saved Tournament or starts a new one and fills one ClassificationItem row per
 * classified racer. When the league has ended, Initialize hides the next-match button and shows a
 * reward if the user is first, or a lose window otherwise. Closing either window leads to
 * OnPressQuit, which returns to the main menu and clears and saves a finished league. The
 * next-match and edit actions store TournamentScreen as NextScreen before leaving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class TournamentScreen : UIScreen
{
    public List<ClassificationItem> Items;
    public Tournament MyTournament;
    public TeamClassification First;
    public GameObject last;
    public Button NextMatchButton;
    public GameObject SMSGO;
    public Text sms;
    public Text Day;
    public LocalizationMgr mgr;
    public Animator DayAnimator;
    public GameObject BackButton;

    protected override void Start()
    {
        base.Start();
        mgr = FindObjectOfType<LocalizationMgr>();
        Initialize();
    }

    void SetCurrentDay()
    {
        // The day number is capped at the total: with 5 days, a currentDay of 4 shows day 5 of 5,
        // and a currentDay of 5 also shows 5.
        Day.text = mgr.GetLocalizatedKey("Day") + "  " + Mathf.Min(MyTournament.currentDay + 1, MyTournament.TotalDays) + " " + mgr.GetLocalizatedKey("Of") + " " + MyTournament.TotalDays;
    }

    /// <summary>
    /// Rewards is a singleton that outlives this screen, so its handlers are removed here to stop
    /// calls into a destroyed object.
    /// </summary>
    protected override void OnDestroy()
    {
        if (Rewards.Singleton != null)
        {
            Rewards.Singleton.OnHiddenEvent -= OnHidden_SMS_Window;
            Rewards.Singleton.OnShownEvent -= Singleton_OnShownEvent;
        }
        base.OnDestroy();
    }


    void Initialize()
    {
        // SMSGO is detached and later reparented under the next-match button's parent. Its world
        // position is saved first so it can be put back.
        Vector3 smsActivatedPos = SMSGO.transform.position;
        SMSGO.transform.parent = null;
        MyTournament = GameSetup.Singleton.data.Settings.userData.Tournament;
        // A new league starts when none is stored, when the stored one has finished and its winner
        // was already shown, or when it belongs to a world other than the selected one. A finished
        // league whose winner has not been shown is kept so its result can be shown.
        if (MyTournament == null || ((MyTournament.HasFinish() && MyTournament.HasShownWinner()) || MyTournament.World != GameSetup.Singleton.data.GameInfo.SelectedWorld))
        {
            MyTournament = new Tournament();
            GameSetup.Singleton.data.Settings.userData.Tournament = MyTournament;
            GameSetup.Singleton.data.Settings.userData.Tournament.World = GameSetup.Singleton.data.GameInfo.SelectedWorld;
            GameSetup.Singleton.data.Settings.userData.Tournament.StartTournament();
        }
        // A league continued after a new start races its own racers.
        GameSetup.Singleton.data.GameInfo.players = MyTournament.players;

        PrepareMenu();
        SMSGO.transform.parent = NextMatchButton.transform.parent;
        SMSGO.transform.position = smsActivatedPos;
        SMSGO.SetActive(false);
        if (MyTournament.HasFinish())
        {
            // Marked before the result appears, so the next Initialize replaces this league.
            MyTournament.shownWinner = true;
            NextMatchButton.gameObject.SetActive(false);
            // The first classification entry decides the outcome: the user wins only when ranked
            // first.
            ShowSMS(MyTournament.GetClassification()[0].IsUser);
        }
    }
    /// <summary>
    /// OnPressQuit runs once the lose window has finished hiding.
    /// </summary>
    public void HideWinLose()
    {
        SMSGO.SetActive(true);
        SMSGO.GetComponent<WinLoseWindow>().Hide();
        SMSGO.GetComponent<WinLoseWindow>().OnHiddenEvent += OnHidden_SMS_Window;
    }

    /// <summary>
    /// Removes itself from both the rewards window and the win/lose window because either one can
    /// be the caller. The check skips quitting when this screen is already destroyed.
    /// </summary>
    void OnHidden_SMS_Window(SystemWindow sw)
    {
        Rewards.Singleton.OnHiddenEvent -= OnHidden_SMS_Window;
        sw.OnHiddenEvent -= OnHidden_SMS_Window;
        if (this != null)
            OnPressQuit();
    }

    /// <summary>
    /// On a win, the reward copies world 0, level 0's reward with ExtraValue doubled, so "50"
    /// becomes "100"; ExtraValue must parse as an int. The reward is given before it is shown.
    /// </summary>
    void ShowSMS(bool win)
    {
        if (win)
        {
            Debug.Log("You win");
            RewardData rewardData = new RewardData();
            rewardData.PrefabPath = GameDatabase.Singleton.WorldData[0].levels[0].Reward.PrefabPath;
            rewardData.Type = GameDatabase.Singleton.WorldData[0].levels[0].Reward.Type;
            rewardData.ExtraValue = (int.Parse(GameDatabase.Singleton.WorldData[0].levels[0].Reward.ExtraValue) * 2).ToString();
            Rewards.Singleton.LoadReward(rewardData);
            rewardData.Give();
            Rewards.Singleton.Show(true);
            Rewards.Singleton.OnShownEvent += Singleton_OnShownEvent;
        }
        else
        {
            SMSGO.SetActive(true);
            Debug.Log("You lose");
            SMSGO.GetComponent<WinLoseWindow>().Show(win, win ? mgr.GetLocalizatedKey("YouWinLeague") : mgr.GetLocalizatedKey("YouLoseLeague"), 1f);
        }
        DayAnimator.enabled = true;
        // Both paths hide the day banner.
        DayAnimator.SetBool("show", false);
    }


    /// <summary>
    /// Once the rewards window is shown, this handler removes itself, arranges for OnPressQuit to
    /// run when the window hides, shows the reward and calls HideReward after 5 seconds.
    /// </summary>
    private void Singleton_OnShownEvent(SystemWindow sw)
    {
        if (sw != null)
            sw.OnShownEvent -= Singleton_OnShownEvent;
        Rewards.Singleton.OnHiddenEvent += OnHidden_SMS_Window;
        Rewards.Singleton.ShowReward();
        Invoke("HideReward", 5f);
    }
    public void HideReward()
    {
        Rewards.Singleton.Show(false);

    }

    public void OnPressEdit()
    {
        PlayerPrefs.SetString("NextScreen", "TournamentScreen");
        ScreenMgr.LoadScreen("EditPlayer");
    }


    /// <summary>
    /// Items needs at least as many rows as the classification has entries. Each classification ID
    /// indexes GameInfo.players, and for the user's row the saved player and car IDs are written
    /// into that player first.
    /// </summary>
    void PrepareMenu()
    {
        List<PlayerClassificationData> classification = MyTournament.GetClassification();
        for (int i = 0; i < classification.Count; i++)
        {
            var item = Items[i];
            var classificationPlayer = classification[i];
            var player = GameSetup.Singleton.data.GameInfo.players[classificationPlayer.ID];
            if (classificationPlayer.IsUser)
            {
                player.PlayerModel = GameSetup.Singleton.data.Settings.userData.PlayerData.PlayerID;
                player.CarModel = GameSetup.Singleton.data.Settings.userData.PlayerData.CarID;

            }
            item.Mark.color = classificationPlayer.IsUser ? Color.red : Color.white;

            item.Mano.gameObject.SetActive(classificationPlayer.IsUser);
            item.Position.text = (i + 1).ToString();
            item.PlayerName.text = GameDatabase.Singleton.Players[player.PlayerModel].Name;
            item.CarName.text = GameDatabase.Singleton.Cars[player.CarModel].Name;
            // Loads every sprite in that Resources folder for each row and uses the one whose name
            // matches the player's sprite. Without a match, the row keeps its current image.
            Sprite[] sprites = Resources.LoadAll<Sprite>("UI/Nueva/Race");

            foreach (Sprite sprite in sprites)
                if (sprite.name == GameDatabase.Singleton.Players[player.PlayerModel].sprite)
                {
                    item.Image.overrideSprite = sprite;
                    break;
                }
            item.Points.text = classificationPlayer.Points.ToString();
        }
        SetCurrentDay();
    }

    public void OnPressNextMatch()
    {
        PlayerPrefs.SetString("NextScreen", "TournamentScreen");

        // currentDay indexes days, so it must be below the day count. The button is hidden once
        // the league has finished.
        GameSetup.Singleton.data.GameInfo.SelectedCircuit = MyTournament.days[MyTournament.currentDay].CircuitName;
        FindObjectOfType<LoadingScreen>().Load("Editor", true);
    }

    public void OnPressQuit()
    {
        PlayerPrefs.DeleteKey("NextScreen");
        this.GetComponent<UIScreen>().ScreenMgr.LoadScreen("MainMenu");

        if (MyTournament.HasFinish())
        {

            MyTournament.Clean();
            GameSetup.Singleton.data.Settings.userData.Tournament = null;

            GameSetup.Singleton.Save();
        }
    }

    protected override void Update()
    {
        base.Update();
    }
}
