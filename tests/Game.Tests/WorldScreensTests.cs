using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The world list, the circuit list and the league standings, as the player goes through them from the main menu.
public class WorldScreensTests : GameTest
{
    static CircuitItem Entry(string name) { return GameObject.Find(name).GetComponent<CircuitItem>(); }

    static GameInfo Info { get { return GameSetup.Singleton.data.GameInfo; } }

    static float Coins { get { return UserInventory.Singleton.InventoryData.VirtualMoney; } }

    // Races the league's day from its standings, the player holding the turbo, until the race has ended (the coins
    // then) and the standings are shown again.
    static TournamentScreen RaceTheDay(out float coins)
    {
        var league = GameSetup.Singleton.data.Settings.userData.Tournament;
        Press("NextMatch");
        Assert.Equal(league.days[league.currentDay].CircuitName, Info.SelectedCircuit);
        Assert.Equal("TournamentScreen", PlayerPrefs.GetString("NextScreen"));
        var hud = RaceSceneTests.Race();
        Assert.Equal(Player.PLAYER_CLASS.HUMAN, hud.driver.Class);
        RaceSceneTests.Hold(Object.FindObjectOfType<UserControl>().TurboControl, true);
        Assert.True(EngineHost.RunUntil(() => hud == null, 60 * 70));
        coins = Coins;
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TournamentScreen>() is TournamentScreen s && s.IsShown() && Object.FindObjectOfType<LoadingScreen>().hasExited, 900));
        return Object.FindObjectOfType<TournamentScreen>();
    }

    // Each row of the standings: the driver, the points, and whether it is the user's.
    static string[] Standings(TournamentScreen screen)
    {
        return screen.Items.Select(row => row.PlayerName.text + " " + row.Points.text + (row.Mano.gameObject.activeSelf ? " user" : "")).ToArray();
    }

    [Fact]
    public void StoryModeShowsTheLeagueOfTheWorldAndRacesItDayByDayToItsReward()
    {
        Launch();
        // The same league and races on every run: the computer drivers' gadgets may wreck the player's car.
        Random.InitState(9);
        Press("StoryMode");
        Shown<WorldSelection>();
        Pick("Forest");
        var screen = Shown<TournamentScreen>();

        var league = GameSetup.Singleton.data.Settings.userData.Tournament;
        Assert.Equal("Forest", league.World);
        Assert.Equal(3, league.TotalDays);
        Assert.Equal("Day  1 of 3", screen.Day.text);
        Assert.Equal(new[] { "1", "2", "3", "4" }, screen.Items.Select(row => row.Position.text));
        Assert.All(screen.Items, row => Assert.Equal("0", row.Points.text));
        // Four different drivers, the user's row marked with its driver.
        Assert.Equal(4, screen.Items.Select(row => row.PlayerName.text).Distinct().Count());
        var user = Assert.Single(screen.Items, row => row.Mano.gameObject.activeSelf);
        Assert.Equal("Pato", user.PlayerName.text);
        Assert.Equal(Color.red, user.Mark.color);

        // The first day's circuit is raced; the user wins it, and the points go by arrival order: four for the first,
        // one fewer for each place after.
        screen = RaceTheDay(out _);
        Assert.Equal("Day  2 of 3", screen.Day.text);
        Assert.Equal("Pato 4 user", Standings(screen)[0]);
        Assert.Equal(new[] { "3", "2", "1" }, screen.Items.Skip(1).Select(row => row.Points.text));

        // The league is kept across a new start, with its own racers.
        var standings = Standings(screen);
        EngineHost.Shutdown();
        Launch();
        Press("StoryMode");
        Shown<WorldSelection>();
        Pick("Forest");
        screen = Shown<TournamentScreen>();
        Assert.Equal("Day  2 of 3", screen.Day.text);
        Assert.Equal(standings, Standings(screen));

        screen = RaceTheDay(out _);
        Assert.Equal("Day  3 of 3", screen.Day.text);

        // The last day won ends the league with the user first: the reward window shows the league's reward, given.
        screen = RaceTheDay(out float coins);
        Assert.Equal("Pato 12 user", Standings(screen)[0]);
        Assert.True(EngineHost.RunUntil(() => Rewards.Singleton.IsInUse, 120));
        Assert.Equal("100 Gadires", Rewards.Singleton.RewardText.text);
        Assert.Equal(coins + 100, Coins);
    }

    [Fact]
    public void WorldsAndCircuitsStayLockedUntilTheStarsBeforeThemAreWon()
    {
        Launch();
        Press("QuickRace");
        Shown<WorldSelection>();
        Assert.Equal("Forest", Entry("Forest").Title.text);
        Assert.True(Entry("User Circuits").Lock.activeSelf);
        Assert.Equal("5", Entry("User Circuits").NeedStars.text);
        Assert.False(Entry("Forest").Lock.activeSelf);
        Pick("User Circuits");
        EngineHost.RunFrames(30);
        Assert.NotNull(Object.FindObjectOfType<WorldSelection>());
        Assert.Null(Info.SelectedWorld);

        Pick("Forest");
        Shown<CircuitSelection>();
        Assert.Equal("CIRCUIT 1", Entry("Circuit01").Title.text);
        Assert.Equal("50 Gadires", Entry("Circuit01").Reward.text);
        Assert.True(Entry("Circuit02").Lock.activeSelf);
        Assert.Equal("3", Entry("Circuit02").NeedStars.text);
        Assert.False(Entry("Circuit02").Description.gameObject.activeSelf);
        Pick("Circuit02");
        Assert.Equal("", Info.SelectedCircuit);
        Assert.NotEqual("Editor", Object.FindObjectOfType<LoadingScreen>().sceneName);
    }

    [Fact]
    public void BackButtonsLeadToThePreviousScreenAndTheLeagueBackToTheMenu()
    {
        Launch();
        int open = UIScreen.CurrentWindowNumberInUse;
        Press("StoryMode");
        Shown<WorldSelection>();
        Pick("Forest");
        Shown<TournamentScreen>();
        PlayerPrefs.SetString("NextScreen", "TournamentScreen");
        Press("Back");
        Shown<MainMenu>();
        Assert.False(PlayerPrefs.HasKey("NextScreen"));
        Assert.Equal("Forest", GameSetup.Singleton.data.Settings.userData.Tournament.World);

        Press("QuickRace");
        Shown<WorldSelection>();
        Pick("Forest");
        Shown<CircuitSelection>();
        Press("Back");
        Shown<WorldSelection>();
        Press("Back");
        Shown<MainMenu>();
        // Each screen gone counts itself out of the screens in use.
        EngineHost.RunFrames(30);
        Assert.Equal(open, UIScreen.CurrentWindowNumberInUse);
    }
}
