// The host part: screen prefabs (see ScreenPrefabs): the world list, the circuit list (with the new-world popup) and
// the league standings (with the win/lose popup and the rewards window); the rating windows that the new-world popup
// opens (in the main menu scene, as they outlive the screen) and the rewards window of the race scene.
using UnityEngine;
using UnityEngine.UI;

public static class WorldScreens
{
    public static void Register()
    {
        var item = CircuitItem();
        EngineHost.RegisterPrefab("Prefabs/Rewards/Coins", () =>
        {
            // A coin reward: the box whose animator Rewards starts.
            var go = new GameObject("Coins");
            var box = Build.Obj("Box", go.transform);
            var c = EngineHost.Controller("Box");
            EngineHost.AddParameter(c, "Start", AnimatorControllerParameterType.Bool);
            EngineHost.AddState(c, "Closed", 0.25f);
            Build.Animator(box, c);
            return go;
        });

        ScreenPrefabs.Screen<WorldSelection>("WorldSelection", (go, screen) =>
        {
            screen.ToInstantiate = item.transform;
            screen.ScrollParent = Rect("Content", go.transform).transform;
            screen.StartOption = Build.Button("Back", go.transform, screen, "OnPressBack", "Back").gameObject;
        });

        ScreenPrefabs.Screen<CircuitSelection>("CircuitSelection", (go, screen) =>
        {
            screen.ToInstantiate = item.transform;
            screen.EmptyText = Build.Text("EmptyText", go.transform);
            var scroll = Rect("Scroll", go.transform).AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform)Rect("Viewport", scroll.transform).transform;
            var content = Rect("Content", scroll.viewport);
            content.AddComponent<GridLayoutGroup>();
            scroll.content = (RectTransform)content.transform;
            screen.ScrollParent = content.transform;
            screen.StartOption = Build.Button("Back", go.transform, screen, "OnPressBack", "Back").gameObject;
            Build.Button("EditPlayer", go.transform, screen, "OnPressEdit", "Garage");

            var unblock = screen.unblockNewWorld = Window("UnblockNewWorld", go.transform).AddComponent<UnblockNewWorld>();
            unblock.text = Build.Text("Text", unblock.transform);
            unblock.OnStartSelectedButton = Build.Button("OK", unblock.transform, unblock, "OnPressOK", "OK").gameObject;
        });

        ScreenPrefabs.Screen<TournamentScreen>("TournamentScreen", (go, screen) =>
        {
            var table = Rect("Classification", go.transform);
            screen.Items = new System.Collections.Generic.List<ClassificationItem>();
            for (int i = 0; i < 4; i++) screen.Items.Add(Row("Row" + (i + 1), table.transform));

            screen.Day = Build.Text("Day", go.transform);
            var day = EngineHost.Controller("Day");
            EngineHost.AddParameter(day, "show", AnimatorControllerParameterType.Bool);
            EngineHost.AddState(day, "Day", 0.25f);
            screen.DayAnimator = Build.Animator(screen.Day.gameObject, day);

            screen.NextMatchButton = Build.Button("NextMatch", go.transform, screen, "OnPressNextMatch", "NextMatch");
            screen.StartOption = screen.NextMatchButton.gameObject;
            screen.BackButton = Build.Button("Back", go.transform, screen, "OnPressQuit", "Back").gameObject;
            Build.Button("EditPlayer", go.transform, screen, "OnPressEdit", "Garage");

            // The league's end: the popup that says the user lost, closed with its OK button.
            var sms = Rect("WinLose", go.transform);
            Build.Animator(sms, WinLose());
            var winLose = sms.AddComponent<WinLoseWindow>();
            winLose.WinLoseAudio = sms.AddComponent<AudioSource>();
            winLose.ExplainText = Build.Text("Explain", sms.transform);
            winLose.winGO = new System.Collections.Generic.List<GameObject> { Rect("Win", sms.transform) };
            winLose.loseGO = new System.Collections.Generic.List<GameObject> { Rect("Lose", sms.transform) };
            winLose.OnStartSelectedButton = Build.Button("OK", sms.transform, screen, "HideWinLose", "OK").gameObject;
            screen.SMSGO = sms;

            // ... or the reward the user won.
            RewardsWindow(go.transform);
        });
    }

    // The window that shows a reward won (in the league standings and in the race).
    public static Rewards RewardsWindow(Transform parent)
    {
        var rewards = Window("Rewards", parent).AddComponent<Rewards>();
        rewards.Cortinilla = Build.Add<AudioSource>("Cortinilla", rewards.transform);
        rewards.Music = Build.Add<AudioSource>("Music", rewards.transform);
        rewards.RewardText = Build.Text("RewardText", rewards.transform);
        rewards.Parent = Build.Obj("Reward", rewards.transform).transform;
        var message = Build.Obj("Message", rewards.transform);
        rewards.RewardSMS = Build.Animator(message, Controllers.Panel());
        return rewards;
    }

    // "Do you like this game?" and the rating prompt its Yes opens.
    public static void RatingWindows(Transform parent)
    {
        var like = Window("DoYouLikeThisGame", parent).AddComponent<DoYouLikeThisGame>();
        like.OnStartSelectedButton = Build.Button("Yes", like.transform, like, "OnPressYes", "Yes").gameObject;
        Build.Button("No", like.transform, like, "OnPressNo", "No");

        var rate = Window("PleaseRateUs", parent);
        Build.Add<RateUs>("RateUs", rate.transform);
        var please = rate.AddComponent<PleaseRateUs>();
        please.OnStartSelectedButton = Build.Button("Yes", rate.transform, please, "OnPressYes", "Yes").gameObject;
        Build.Button("No", rate.transform, please, "OnPressNo", "No");
    }

    // One entry of the world and circuit lists: its own button first (the screens take the first Button in it),
    // then the texts, picture, lock, stars and the delete button.
    static GameObject CircuitItem()
    {
        return EngineHost.RegisterPrefab("Prefabs/UI/CircuitItem", () =>
        {
            var go = Rect("CircuitItem", null);
            var item = go.AddComponent<CircuitItem>();
            Build.Button("Button", go.transform);
            item.Title = Build.Text("Title", go.transform);
            item.Description = Build.Text("Description", go.transform);
            item.PhotoImage = Build.Image("Photo", go.transform);
            item.Lock = Rect("Lock", go.transform);
            item.NeedStars = Build.Text("NeedStars", item.Lock.transform);
            item.Reward = Build.Text("Reward", go.transform);
            item.BestTime = Build.Text("BestTime", go.transform);
            var stars = Rect("Stars", go.transform);
            for (int i = 0; i < 3; i++) item.Stars.Add(Build.Image("Star" + (i + 1), stars.transform).gameObject);
            item.bin = Build.Button("Bin", go.transform);
            return go;
        });
    }

    static ClassificationItem Row(string name, Transform parent)
    {
        var row = Rect(name, parent).AddComponent<ClassificationItem>();
        row.Mark = Build.Image("Mark", row.transform);
        row.Mano = Build.Image("Mano", row.transform);
        row.Position = Build.Text("Position", row.transform);
        row.PlayerName = Build.Text("PlayerName", row.transform);
        row.CarName = Build.Text("CarName", row.transform);
        row.Image = Build.Image("Image", row.transform);
        row.Points = Build.Text("Points", row.transform);
        return row;
    }

    static GameObject Rect(string name, Transform parent)
    {
        var go = Build.Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    static GameObject Window(string name, Transform parent)
    {
        var go = Rect(name, parent);
        Build.Animator(go, Controllers.Window());
        return go;
    }

    // WinLoseWindow: bool show; the SystemWindow states OnHidden, OnEnter, OnIddle, OnExit.
    static RuntimeAnimatorController WinLose() { return Controllers.Cycle("WinLose", "show", "OnHidden", "OnEnter", "OnIddle", "OnExit"); }
}
