using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The world list, the circuit list and the league standings, as the player goes through them from the main menu.
public class WorldScreensTests : GameTest
{
    static CircuitItem Entry(string name) { return GameObject.Find(name).GetComponent<CircuitItem>(); }

    static GameInfo Info { get { return GameSetup.Singleton.data.GameInfo; } }

    [Fact]
    public void StoryModeShowsTheLeagueOfTheWorldAndRacesItsNextDay()
    {
        Launch();
        Press("StoryMode");
        Shown<WorldSelection>();
        Pick("Forest");
        var screen = Shown<TournamentScreen>();

        var league = GameSetup.Singleton.data.Settings.userData.Tournament;
        Assert.Equal("Forest", league.World);
        Assert.Equal(2, league.TotalDays);
        Assert.Equal("Day  1 of 2", screen.Day.text);
        Assert.Equal(new[] { "1", "2", "3", "4" }, screen.Items.Select(row => row.Position.text));
        Assert.All(screen.Items, row => Assert.Equal("0", row.Points.text));
        // Four different drivers, the user's row marked with its driver.
        Assert.Equal(4, screen.Items.Select(row => row.PlayerName.text).Distinct().Count());
        var user = Assert.Single(screen.Items, row => row.Mano.gameObject.activeSelf);
        Assert.Equal("Pato", user.PlayerName.text);
        Assert.Equal(Color.red, user.Mark.color);

        Press("NextMatch");
        Assert.Equal(league.days[0].CircuitName, Info.SelectedCircuit);
        Assert.Equal("Editor", Object.FindObjectOfType<LoadingScreen>().sceneName);
        Assert.Equal("TournamentScreen", PlayerPrefs.GetString("NextScreen"));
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

        // Three stars in the first circuit, as a race's end gives them, open the second.
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        Press("Back");
        Shown<WorldSelection>();
        Pick("Forest");
        Shown<CircuitSelection>();
        Assert.Equal("3", StarsUpdate.Singleton.stars.text);
        Assert.Equal(3, Entry("Circuit01").Stars.Count(star => star.activeSelf));
        Assert.False(Entry("Circuit02").Lock.activeSelf);
        Assert.Equal("Time trial", Entry("Circuit02").Description.text);
        Pick("Circuit02");
        Assert.Equal("Circuit02", Info.SelectedCircuit);
        Assert.Equal(GameInfo.GAMEMODE.MODE_TIME_TRIAL, Info.GameMode);
    }

    [Fact]
    public void TheStarsThatOpenTheNextWorldAnnounceItOnceAndLeadBackToTheWorlds()
    {
        Launch();
        Press("QuickRace");
        Shown<WorldSelection>();
        Assert.True(Entry("User Circuits").Lock.activeSelf);
        // The lock is looked at again on the click: the entry listed locked opens once the stars are there.
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        GameDatabase.Singleton.CircuitsDictionary["Circuit02"].SetStarsInLevel(2);
        Pick("User Circuits");
        Shown<CircuitSelection>();
        Assert.Equal("User Circuits", Info.SelectedWorld);
        Press("Back");
        Shown<WorldSelection>();
        Assert.False(Entry("User Circuits").Lock.activeSelf);

        Pick("Forest");
        Shown<CircuitSelection>();
        var popup = Object.FindObjectOfType<UnblockNewWorld>();
        Assert.True(EngineHost.RunUntil(() => popup.IsInUse, 60));
        Assert.Equal("A new world is open!", popup.text.text);
        popup.OnStartSelectedButton.GetComponent<Button>().onClick.Invoke();
        Shown<WorldSelection>();
        Pick("Forest");
        Shown<CircuitSelection>();
        EngineHost.RunFrames(30);
        Assert.False(Object.FindObjectOfType<UnblockNewWorld>().IsInUse);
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
