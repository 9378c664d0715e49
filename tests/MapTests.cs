/*
 * Starts the game from prepared saves and checks the map, the lives and their refill clock, the
 * level popup, starting and leaving a level, the rate-us popup and the stored level info, through
 * screen text and PlayerPrefs. Save builds that JSON: first start marked done, levels open up to
 * maxOpen, and optionally a life count and a timeLifeLast of DateTime ticks set minutesAgo back,
 * which fixes how much refill time has passed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1–4, 13 (map, level popup), 14 and 15 (map music): the map, lives, the level popup, a level's start, rate-us.</summary>
public class MapTests
{
    /// <summary>A played game's save: first start done, levels 1…maxOpen open, the life clock minutesAgo back, or none.</summary>
    private static string Save(int maxOpen = 1, int? lives = null, double? minutesAgo = 0, string more = "") =>
        "{\"isFirstStart_1.0\": 1, \"BaseWorld_MaxOpenLevel\": " + maxOpen + ", \"BaseWorld_LastOpenLevel\": " + maxOpen +
        (lives is int n ? ", \"countLifes\": " + n : "") +
        (minutesAgo is double m ? ", \"timeLifeLast\": \"" + DateTime.Now.AddMinutes(-m).Ticks + "\"" : "") + more + "}";

    private static int Hearts(string screen) => Regex.Matches(screen, @"Heart\d image life_full").Count;

    [Fact]
    public void FirstStartOpensLevel1WithItsMarkerMusicAndFps()
    {
        using var game = new Game();
        string screen = game.Do("wait 2") + game.Show();

        // Only level 1 is open and carries the marker; levels 2 to 20 are locked, and no level
        // shows stars.
        Assert.Contains("Level_1 [button]\n            Marker image marker", screen);
        for (int n = 2; n <= 20; n++) Assert.Contains("Level_" + n + " [button, not interactable]", screen);
        Assert.Single(Regex.Matches(screen, "Marker image"));
        Assert.DoesNotContain("Star1 image", screen);
        Assert.Contains("MainMusic playing", screen);
        // The fps counter is a GUI label holding a positive whole number.
        Assert.Matches("GUI label \"[1-9][0-9]*\"", screen);
        Assert.Equal(5, Hearts(screen));
        Assert.DoesNotContain("RateUsPopup", screen);

        // MapController.Awake's first-start setup, written before LifeController read it
        Assert.Equal(50, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, PlayerPrefs.GetInt("BaseWorld_LastOpenLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("isFirstStart_1.0"));
        var level1 = InfoLevels.GetLevelInfo(1);
        Assert.True(level1.isOpen);
        Assert.Equal((0, 0, -1L), (level1.countStars, level1.bestScore, level1.bestTime));
        // timeLifeLast is stored as DateTime ticks in a string and set within the last minute.
        Assert.InRange(DateTime.Now.Ticks - long.Parse(PlayerPrefs.GetString("timeLifeLast")), 0, TimeSpan.TicksPerMinute);
    }

    [Fact]
    public void OpenLevelsAndStarsComeFromTheSave()
    {
        using var game = new Game(Save(3, more: ", \"BaseWorld_1\": \"{\\\"countStars\\\":3,\\\"isOpen\\\":true,\\\"bestScore\\\":120,\\\"bestTime\\\":95}\"" +
            ", \"BaseWorld_2\": \"{\\\"countStars\\\":2,\\\"isOpen\\\":true,\\\"bestScore\\\":80,\\\"bestTime\\\":200}\""));
        string screen = game.Show();

        // With maxOpen 3, Level_1 shows three stars, Level_2 two, Level_3 the marker, and Level_4
        // is locked.
        Assert.Matches(@"Level_1 \[button\]\n( +Star\d image star\n){3} +Level_2 \[button\]\n( +Star\d image star\n){2} +Level_3 \[button\]\n +Marker image marker\n +Level_4 \[button, not interactable\]", screen);

        screen = game.Do("press Level_2") + game.Show();
        // In level 2's popup, two stars set the slider to 0.5 and show two open stars, and a
        // bestTime of 200 shows as 03:20 (3 min 20 s).
        Assert.Contains("LevelText \"Level 2\"\n    StarsSlider slider 0.5\n    StarOpen1 image star\n    StarOpen2 image star\n    BestScore \"80\"\n    BestTime \"03:20\"", screen);
    }

    /// <summary>
    /// Countdowns are matched to the tens of seconds: 20 minutes, less the 5 gone and the extra
    /// second of the sleep, leaves 14:5x.
    /// </summary>
    [Theory]
    [InlineData(3, 25, 4, "19:5")]   // one 20-minute period: a life back, the clock starts again
    [InlineData(3, 45, 5, null)]     // two periods: full, no countdown
    [InlineData(1, 200, 5, null)]    // ten periods: capped at 5
    [InlineData(4, 5, 4, "14:5")]    // no whole period yet: the countdown goes on
    [InlineData(null, null, 5, null)] // no life clock saved yet: full, and no crash
    [InlineData(3, -60, 0, null)]    // the clock set back past the last life taken: none left
    public void LivesComeBackOneEveryTwentyMinutes(int? lives, int? minutesAgo, int hearts, string countdown)
    {
        using var game = new Game(Save(lives: lives, minutesAgo: minutesAgo));
        if (countdown != null) Thread.Sleep(1100); // the countdown runs on the clock, from a second after the last life taken or back
        string screen = game.Do("wait 1") + game.Show();

        Assert.Equal(hearts, Hearts(screen));
        // The refilled count is also written back to the save.
        Assert.Equal(hearts, PlayerPrefs.GetInt("countLifes"));
        if (countdown == null) Assert.DoesNotContain("LifeTimer", screen);
        else Assert.Matches("LifeTimer \"" + countdown + @"\d""", screen);
    }

    [Fact]
    public void ALifeTakenShowsAtOnceAndStartsTheClock()
    {
        using var game = new Game(Save());
        // Taking a life at full lives drops the hearts to 4 and starts the countdown from now.
        LifeController.instance.TakeLife();
        Thread.Sleep(1100);
        string screen = game.Do("wait 1") + game.Show();

        Assert.Equal(4, Hearts(screen));
        Assert.Matches("LifeTimer \"19:5\\d\"", screen);
    }

    [Fact]
    public void WithNoLivesALevelDoesNotOpen()
    {
        // 0.1 minutes is 6 seconds, so about 19:53 is left on the countdown after the wait.
        using var game = new Game(Save(lives: 0, minutesAgo: 0.1));
        string screen = game.Do("press Level_1") + game.Show();

        Assert.Equal(0, Hearts(screen));
        Assert.DoesNotContain("StartView", screen);
        Assert.Matches("LifeTimer \"19:5\\d\"", screen);
    }

    [Fact]
    public void LevelPopupShowsTheLevelAndClosesByButtonAndBackKey()
    {
        using var game = new Game();
        string screen = game.Do("press Level_1") + game.Show();
        // A level never played shows slider 0, score 0, and bestTime −1 as "-".
        Assert.Contains("LevelText \"Level 1\"\n    StarsSlider slider 0\n    BestScore \"0\"\n    BestTime \"-\"\n    StartButton [button]", screen);

        Assert.DoesNotContain("StartView", game.Do("press StartCloseButton") + game.Show());
        // Escape first closes the popup without quitting; only an Escape on the bare map sets
        // Engine.quit.
        game.Do("press Level_1", "key Escape");
        Assert.DoesNotContain("StartView", game.Show());
        Assert.False(Engine.quit);

        game.Do("key Escape");
        Assert.True(Engine.quit);
    }

    [Theory]
    [InlineData(null, 4, true)]   // full lives: the clock starts at the life taken
    [InlineData(3, 2, false)]
    public void StartingALevelTakesALifeAndOpensTheGame(int? lives, int left, bool clockReset)
    {
        using var game = new Game(Save(lives: lives, minutesAgo: 10));
        // The clock is read before the start, so a reset shows up as a changed value.
        long clock = long.Parse(PlayerPrefs.GetString("timeLifeLast"));
        game.StartLevel(1);

        string screen = game.Show();
        Assert.Equal(left, PlayerPrefs.GetInt("countLifes"));
        Assert.Equal(clockReset, long.Parse(PlayerPrefs.GetString("timeLifeLast")) != clock);
        Assert.StartsWith("--- Game ---", screen);
        // 28 card views are the seven piles of one to seven cards: 1 + 2 + … + 7.
        Assert.Equal(28, Regex.Matches(screen, "CardObjectView").Count);
        Assert.Contains("GameMusic playing", screen);
        Assert.DoesNotContain("MainMusic playing", screen);

        screen = game.Do("press PauseButton", "press ExitButton", "wait 1") + game.Show();
        Assert.StartsWith("--- Main ---", screen);
        Assert.Contains("MainMusic playing", screen);
        Assert.DoesNotContain("GameMusic playing", screen);
        // Leaving the level does not give the life back.
        Assert.Equal(left, Hearts(screen));
    }

    [Fact]
    public void RateUsShowsOnceAfterAWin()
    {
        using var game = new Game(Save(more: ", \"countWinGames\": 1"));
        // With countWinGames at 1 the popup shows and the counter goes back to 0, so a later
        // return to the map does not show it again.
        Assert.Contains("RateUsPopup image\n    RateUsText \"Rate us\"", game.Show());
        Assert.Equal(0, PlayerPrefs.GetInt("countWinGames"));
        Assert.DoesNotContain("RateUsPopup", game.Do("press RateUsCloseButton") + game.Show());

        game.StartLevel(1);
        string screen = game.Do("press PauseButton", "press ExitButton", "wait 1") + game.Show();
        Assert.StartsWith("--- Main ---", screen);
        Assert.DoesNotContain("RateUsPopup", screen);
    }

    [Fact]
    public void LevelInfoDefaultsAndRoundTrips()
    {
        using var game = new Game();
        var never = InfoLevels.GetLevelInfo(7);
        // A level never saved reads as 0 stars, closed, score 0 and bestTime −1.
        Assert.Equal((0, false, 0, -1L), (never.countStars, never.isOpen, never.bestScore, never.bestTime));

        // LevelInfo takes stars, open, score and time in that order.
        InfoLevels.SetLevelInfo(new InfoLevels.LevelInfo(2, true, 135, 240), 7);
        var stored = InfoLevels.GetLevelInfo(7);
        Assert.Equal((2, true, 135, 240L), (stored.countStars, stored.isOpen, stored.bestScore, stored.bestTime));
    }
}
