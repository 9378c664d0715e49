/*
 * Drives the boosters (hint, shuffle, undo), a full win, the pause popup, sounds and the level
 * tools through Game's commands, checking screen text, card models and PlayerPrefs. WinLevel and
 * NoMovesLevel write a deal into a new levels folder before StartLevel reads it. Layout reads each
 * stack's private cards field by reflection, so a shuffle or an undo can be compared card by card.
 * Commands use screen pixels: deck (90, 1560), Other (240, 1560), foundations from x 540 and piles
 * from x 90, 150 apart, with pile rows at y 1210 − 40·row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalsaVel.Solitaire.Controllers;
using StandIn;
using UnityEngine;
using Xunit;

public class BoostTests
{
    /// <summary>
    /// Per suit, the lowest number WinLevel leaves to the deck. The piles hold suit 0 numbers 0–5,
    /// suit 1 0–7, suit 2 0–9 and suit 3 0–3, so the deck gets 7 + 5 + 3 + 9 = 24 cards.
    /// </summary>
    static readonly int[] First = { 6, 8, 10, 4 };

    /// <summary>The deal that wins: aces on top of the piles, then the deck turned in suit order.</summary>
    static void WinLevel(Game game)
    {
        var cards = new List<(int, int)>();
        // The deck turns its last-listed card first, so listing suits 3 to 0 from 12 down makes it
        // turn suit 0 upward from First[0], then suits 1, 2 and 3.
        foreach (int s in new[] { 3, 2, 1, 0 }) for (int n = 12; n >= First[s]; n--) cards.Add((s, n));
        // Row j, piles 6 down to j, is the order the deal reads. Pile i holds only suit i % 4, its
        // number dropping by one per row to max(0, i − 3) on top; pile 6, for example, runs 9 down
        // to 3, so each pile empties in order onto its suit's foundation.
        for (int j = 0; j < 7; j++) for (int i = 6; i >= j; i--) cards.Add((i % 4, Math.Max(0, i - 3) + i - j));
        game.Level(cards);
    }

    /// <summary>
    /// Pile cards go top first (row i down to 0) to foundation x 540 + 150·(i % 4), 28 drags in
    /// all; then each of the 24 deck cards is turned and dragged from Other to its suit's
    /// foundation.
    /// </summary>
    static IEnumerable<string> WinMoves()
    {
        for (int i = 0; i < 7; i++) for (int k = i; k >= 0; k--) yield return $"drag {90 + 150 * i} {1210 - 40 * k} {540 + 150 * (i % 4)} 1560";
        for (int s = 0; s < 4; s++) for (int n = First[s]; n < 13; n++) { yield return "tap 90 1560"; yield return $"drag 240 1560 {540 + 150 * s} 1560"; }
    }

    /// <summary>Cards in order: the piles' tops are black, no ace: no move; the deck turns ♦J first.</summary>
    static void NoMovesLevel(Game game) => game.Level(Enumerable.Range(0, 52).Select(c => (c / 13, c % 13)));

    /// <summary>
    /// A wrong name makes GetField return null, and the GetValue call then throws
    /// NullReferenceException.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>Deck, Other and the piles, top first; open cards marked "+".</summary>
    static string[] Layout() => new[] { DeckController.instance.GetDeckModel(), DeckController.instance.GetModelOther() }.Concat(BasePlaceController.instance.GetModels())
        .Select(m => string.Join(" ", Field<Stack<CardModel>>(m, "cards").Select(c => $"{c.type}{c.number}{(c.isOpen ? "+" : "")}"))).ToArray();

    static GameCentralController Central => GameCentralController.instance;

    [Fact]
    public void HintShowsAMoveOrNoMoves()
    {
        using var game = new Game();
        NoMovesLevel(game);
        game.StartLevel(1);
        Assert.Contains("BlockView image \"No moves\"", game.Do("press HelpButton", "show"));
        Assert.DoesNotContain("BlockView", game.Do("wait 1", "show"));

        // Turning ♦J gives the one move of this deal, since pile 5's top is ♠Q.
        game.Do("tap 90 1560");
        Field<BoostView>(BoostController.instance, "view").HelpClick();
        // Calling HelpClick and stepping 15 frames by hand catches the hint part-way: a clone of
        // ♦J sits at pile 5's x, 90 + 150·5, one row past ♠Q, y 1210 − 40·6, while the block still
        // covers the screen and the real ♦J stays on Other.
        for (int i = 0; i < 15; i++) Engine.Frame();
        var half = Player.Show();
        Assert.Contains("CardObjectView(Clone) (840, 970) Diamonds_J", half);
        Assert.Contains("BlockView image", half);
        var after = game.Do("wait 1", "show");
        Assert.Contains("Other (240, 1560) Diamonds_J", after);
        Assert.DoesNotContain("BlockView", after);
    }

    [Fact]
    public void ShuffleKeepsCountsAndOpenCards()
    {
        using var game = new Game();
        NoMovesLevel(game);
        game.StartLevel(1);
        // The deck turns ♦J, ♦10 and ♦9; ♦9 is then dragged onto pile 4's top ♠10 at (690, 1050),
        // so a moved card is on the table before the shuffle.
        game.Do("tap 90 1560", "tap 90 1560", "tap 90 1560", "drag 240 1560 690 1050");
        var before = Layout();
        Assert.Contains("BlockView image \"Shuffling\"", game.Do("press ShuffleButton", "show"));
        var after = Layout();
        // Per stack the count stays; on the piles, entries 2 to 8, the open cards stay in order,
        // and Other keeps its top card.
        Assert.NotEqual(before, after);
        string Open(string s) => string.Join(" ", s.Split(' ').Where(c => c.EndsWith("+")));
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(before[i].Split(' ').Length, after[i].Split(' ').Length);
            if (i > 1) Assert.Equal(Open(before[i]), Open(after[i]));
        }
        Assert.Equal(before[1].Split(' ')[0], after[1].Split(' ')[0]);
        // An undo right after the shuffle leaves the shuffled layout, taking back neither the
        // shuffle nor the drag before it.
        game.Do("press BackMoveButton");
        Assert.Equal(after, Layout());
    }

    [Fact]
    public void WinningALevel()
    {
        using var game = new Game();
        WinLevel(game);
        game.StartLevel(1);
        foreach (var move in WinMoves()) game.Do(move);
        var flying = game.Do("wait 3", "show");
        Assert.DoesNotContain("(540, 1560) Hearts_K", flying);
        Assert.Contains("Block image", flying);
        var win = game.Do("wait 7", "show");
        var info = InfoLevels.GetLevelInfo(1);
        string time = $"{info.bestTime / 60:00}:{info.bestTime % 60:00}";
        // The time is checked by range, then formatted mm:ss for the texts; for example, 95
        // seconds gives 01:35.
        Assert.True(info.bestTime > 60 && info.bestTime < 150);
        Assert.Equal((3, 625), (info.countStars, info.bestScore));
        foreach (var text in new[] { $"WinTime \"{time}\"", $"\"Record time {time}\"", "WinPoints \"625\"", "\"Record 625\"", "WinCoins \"+30\"", "WinStar3 image", "Coins \"80\"" })
            Assert.Contains(text, win);
        // A first start gives 50 coins, so 80 is that plus the win's 30; the win also opens level
        // 2 and makes it the last opened.
        Assert.Equal((80, 2, 2), (PlayerPrefs.GetInt("coins"), PlayerPrefs.GetInt("BaseWorld_LastOpenLevel"), PlayerPrefs.GetInt("BaseWorld_MaxOpenLevel")));
        var map = game.Do("press NextButton", "show");
        Assert.Contains("Level_2 [button]\n            Marker", map);
    }

    [Fact]
    public void PausePopup()
    {
        using var game = new Game();
        game.StartLevel(1);
        Assert.Contains("RestartButton [button]", game.Do("press PauseButton", "show"));
        var settings = game.Do("press SettingsButton", "show");
        Assert.Contains("Settings image", settings);
        Assert.DoesNotContain("MainPopup", settings);
        game.Do("press SettingsCloseButton");
        Assert.DoesNotContain("MainPopup", game.Do("press PauseButton", "press PopupCloseButton", "show"));
        Assert.DoesNotContain("MainPopup", game.Do("press PauseButton", "key Escape", "show"));
        Assert.Contains("Moves \"1\"", game.Do("tap 90 1560", "show"));
        var again = game.Do("press PauseButton", "press RestartButton", "show");
        Assert.Contains("Moves \"0\"", again);
        Assert.DoesNotContain("Other", again);
        Assert.Contains("--- Main ---", game.Do("press PauseButton", "press ExitButton", "show"));
    }

    [Fact]
    public void SoundsAndVolumes()
    {
        using var game = new Game("{\"musicVolume\": 0.5, \"soundsVolume\": 0.25}");
        Assert.Contains("MainMusic playing, volume 0.5", game.Show());
        game.StartLevel(1);
        var level = game.Show();
        Assert.Contains("GameMusic playing, volume 0.5", level);
        Assert.DoesNotContain("MainMusic", level);
        foreach (var (command, sound) in new[] { ("tap 90 1560", "CardTake"), ("drag 240 1560 540 1200", "CardPut"), ("press BackMoveButton", "BoosterUndo"),
            ("press HelpButton", "BoosterHelp"), ("press ShuffleButton", "BoosterShuflle") })
            Assert.Contains(sound + " playing, volume 0.25", game.Do(command, "show"));
        game.Do("wait 1");
        for (int i = 0; i < 24; i++) game.Do("tap 90 1560");
        Assert.Contains("DeckShuffle playing", game.Do("tap 90 1560", "show"));
        Central.TestWin();
        Assert.Contains("LevelComplete playing", game.Show());
        string map = game.Do("press NextButton", "show");
        Assert.Contains("MainMusic playing", map);
        Assert.DoesNotContain("GameMusic", map);
    }

    [Fact]
    public void LevelTools()
    {
        using var game = new Game();
        game.StartLevel(1);
        var dealt = Layout();
        // With the levels pointed at an empty deal, a matching layout after the reload can only
        // come from what SaveCardLayout(1) wrote.
        game.Level(new (int, int)[0]);
        Central.SaveCardLayout(1);
        Central.ReloadLevel();
        game.Do("wait 1");
        Assert.Equal(dealt, Layout());
        game.Do("tap 90 1560");
        // A reload deals afresh, so the card just tapped is gone from Other.
        Central.ReloadLevel();
        Assert.DoesNotContain("Other", game.Do("wait 1", "show"));
        Central.TestWin();
        Assert.Contains("WinPopup image", game.Show());
    }

    [Fact]
    public void HelpPointFindsMovesOrNone()
    {
        using var game = new Game();
        NoMovesLevel(game);
        game.StartLevel(1);
        var obj = new BoostController.HelpObject();
        var found = new List<BoostController.HelpObject>();
        Assert.False(Central.HelpPoint(ref obj, ref found));
        game.Do("tap 90 1560");
        Assert.True(Central.HelpPoint(ref obj, ref found));
        Assert.True(obj.isDeck && obj.startMove == new Vector2(-3, 6) && obj.toMove == new Vector2(3, 0.1f));

        game.Do("press PauseButton", "press ExitButton");
        WinLevel(game);
        game.StartLevel(1);
        var before = Layout();
        // Clearing keeps the earlier deal's entries out of the count of 19.
        found.Clear();
        Assert.True(Central.HelpPoint(ref obj, ref found));
        Assert.Equal(before, Layout());
        // Four aces to four empty foundations, then A♠ and A♣ onto 2♥, 3♦ onto 4♣
        Assert.Equal(19, found.Count);
        Assert.Equal(3, found.Count(h => h.toMove.y < 5));
        Assert.Contains(found, h => h.view.cardModel.type == CardModel.ECardType.Spades && h.toMove == new Vector2(1.5f, 0.5f));
    }

    [Fact]
    public void StarsCoinsAndRecordsOfAWin()
    {
        using var game = new Game();
        // A saved record of 3 stars, 500 points and 100 seconds, which neither win below beats.
        PlayerPrefs.SetString("BaseWorld_1", "{\"countStars\":3,\"isOpen\":true,\"bestScore\":500,\"bestTime\":100}");
        game.StartLevel(1);
        // A win after 160 seconds pays 20 coins (50 + 20 = 70), and the record time stays at 100
        // s, shown as 01:40.
        game.Do("wait 160");
        Central.TestWin();
        var win = game.Show();
        Assert.Contains("WinCoins \"+20\"", win);
        Assert.Contains("\"Record 500\"", win);
        Assert.Contains("\"Record time 01:40\"", win);
        var info = InfoLevels.GetLevelInfo(1);
        Assert.Equal((3, 500, 100L, 70), (info.countStars, info.bestScore, info.bestTime, PlayerPrefs.GetInt("coins")));
        // After the reload, a win after 305 seconds pays 10, bringing the coins to 80.
        Central.ReloadLevel();
        game.Do("wait 305");
        Central.TestWin();
        Assert.Contains("WinCoins \"+10\"", game.Show());
        Assert.Equal(80, PlayerPrefs.GetInt("coins"));
    }
}
