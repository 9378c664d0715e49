/*
 * Plays a fixed deal and the shipped Level_1 by taps and drags, checking the dealt layout, deck
 * turning, the placing rules with their points and moves, and undo. Start writes Deal into a new
 * levels folder. Tests calling ShippedLevel1 read the file under the unchanged
 * Application.dataPath, so their expected cards follow whatever that file holds. State strips the
 * lines that change by themselves, so two screens can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests
{
    // A level file's order: the deck (the 24th turned first), then the piles as InitCards lays them. This deal's piles,
    // bottom to top: C7 | S8 C5 | C2 D9 H2 | DA C9 H7 S3 | H8 S7 HT C6 H6 | ST SA DJ S6 H4 D8 | H5 D6 SJ CT HJ S5 HK;
    // the deck turns D4, HA, CJ, then 21 more.
    const string Deal = "H9S9D5CADTD2S2C3HQD3SKH3CKD7SQDKC4S4CQC8DQCJHAD4H5STH8DAC2S8C7D6SAS7C9D9C5SJDJHTH7H2CTS6C6S3HJH4H6S5D8HK";

    // command, then Points and Moves after it
    static readonly (string, int, int)[] Moves =
    {
        ("tap 90 1560", 0, 1), ("drag 240 1560 240 1170", 5, 2),      // D4: Other -> on C5
        ("tap 90 1560", 5, 3), ("drag 240 1560 540 1560", 15, 4),     // HA: Other -> A1
        ("drag 540 1560 690 1560", 15, 5),                             // HA: A1 -> A2
        ("drag 390 1260 690 1560", 30, 6),                             // H2: pile -> A2, D9 turns up
        ("drag 540 1220 240 1130", 35, 7),                             // S3 -> on D4, H7 turns up
        ("drag 240 1300 690 1050", 40, 8),                             // run C5 D4 S3 from the middle -> on H6, S8 turns up
        ("drag 690 1560 690 930", 30, 9),                              // H2: A2 -> on S3
        ("drag 90 1340 840 1010", 30, 10),                             // C7 -> on D8, pile 0 empty
        ("drag 990 1100 90 1210", 35, 11),                             // HK -> empty pile, S5 turns up
        ("drag 840 1100 240 1170", 35, 11),                            // C7 on S8: refused
        ("drag 690 1140 690 1560", 35, 11),                            // run C5.. onto A2: refused
        ("tap 90 1560", 35, 12), ("drag 240 1560 840 970", 35, 12),    // CJ on C7: refused
        ("drag 690 1560 390 1170", 35, 12),                            // HA on D9: refused
    };

    /// <summary>
    /// Turns each letter pair of Deal into (type, number) by its position in "HDCS" and
    /// "A23456789TJQK": "H9" becomes (0, 8) and "DT" becomes (1, 9).
    /// </summary>
    static Game Start()
    {
        var game = new Game();
        game.Level(Enumerable.Range(0, 52).Select(i => ("HDCS".IndexOf(Deal[2 * i]), "A23456789TJQK".IndexOf(Deal[2 * i + 1]))));
        game.StartLevel(1);
        return game;
    }

    /// <summary>
    /// Builds an open card from the same two-letter code; the constructor takes number, then type.
    /// </summary>
    static CardModel Card(string c) => new CardModel((CardModel.ECardNumer)"A23456789TJQK".IndexOf(c[1]), (CardModel.ECardType)"HDCS".IndexOf(c[0]), true);

    /// <summary>
    /// Drops the first seven characters of the number's enum name to form screen names such as
    /// Hearts_K.
    /// </summary>
    static string Name(CardModel c) => c.type + "_" + c.number.ToString().Substring(7);

    /// <summary>
    /// Reads the cardType and cardNumber pairs of the shipped level in file order, as closed cards.
    /// </summary>
    static List<CardModel> ShippedLevel1() => Regex.Matches(File.ReadAllText(Application.dataPath + "/Resources/Levels/BaseWorld/Level_1.txt"),
        @"""cardType""\s*:\s*(\d+)\s*,\s*""cardNumber""\s*:\s*(\d+)").Select(m => new CardModel(
        (CardModel.ECardNumer)int.Parse(m.Groups[2].Value), (CardModel.ECardType)int.Parse(m.Groups[1].Value), false)).ToList();

    /// <summary>
    /// Drops the time, moves, playing-sound and GUI fps lines, which change with the clock or with
    /// every tap, so that equal game states compare equal.
    /// </summary>
    static string State(Game game) => string.Join("\n", game.Show().Split('\n').Where(l => !Regex.IsMatch(l, "Time|Moves|playing|GUI")));

    [Fact]
    public void DealFollowsTheLevelFile()
    {
        using var game = new Game();
        var cards = ShippedLevel1();
        game.StartLevel(1);
        var show = game.Show();
        // The first 24 entries are the deck; the piles start at entry 24 and are read row j, piles
        // 6 down to j.
        int n = 24;
        for (int j = 0; j < 7; j++)
            for (int i = 6; i >= j; i--, n++)
            {
                // Only a pile's top, where row j equals pile i, is face up; pile 3's top, for
                // example, is at (540, 1090).
                Assert.Contains($"CardObjectView(Clone) ({90 + 150 * i}, {1210 - 40 * j}) {(i == j ? Name(cards[n]) : "cover_01")}", show);
                Assert.Equal(Name(cards[n]), Name(BasePlaceController.instance.GetCardViewAtPos(i, j + 1).GetCardModel()));
            }
        Assert.Equal(Enumerable.Range(1, 7), BasePlaceController.instance.GetModels().Select(m => m.GetCount()));
        Assert.Equal(24, DeckController.instance.GetDeckModel().GetCount());
        Assert.Contains("Shirt (90, 1560) cover_01", show);
        Assert.DoesNotContain("Other (", show);
        Assert.Contains("Moves \"0\"", show);
        Assert.Contains("Points \"0\"", show);
        Assert.Matches("Time \"00:0[0-2]\"", show);
        // Five seconds later the clock reads 6 to 9 seconds.
        Assert.Matches("Time \"00:0[6-9]\"", game.Do("wait 5", "show"));
    }

    [Fact]
    public void DeckTurnsCardsThenTurnsTheWasteBack()
    {
        using var game = new Game();
        var cards = ShippedLevel1();
        game.StartLevel(1);
        string show = "";
        for (int t = 1; t <= 24; t++)
        {
            show = game.Do("tap 90 1560", "show");
            // Tap t shows the entry at 24 − t, so the last deck entry turns first.
            Assert.Contains($"Other (240, 1560) {Name(cards[24 - t])}", show);
            Assert.Contains($"Moves \"{t}\"", show);
        }
        Assert.Contains("Shirt (90, 1560) base_01", show);
        Assert.Contains("Points \"0\"", show);
        // The 25th tap turns the waste back: 15 points come off, and the move counter stays at 24.
        show = game.Do("tap 90 1560", "show");
        Assert.Contains("Shirt (90, 1560) cover_01", show);
        Assert.DoesNotContain("Other (", show);
        Assert.Contains("Points \"-15\"", show);
        Assert.Contains("Moves \"24\"", show);
        Assert.Contains($"Other (240, 1560) {Name(cards[23])}", game.Do("tap 90 1560", "show"));
    }

    [Fact]
    public void CardsMoveWhereTheRulesAllowWithTheirPoints()
    {
        using var game = Start();
        // Each step checks points and moves; refused drags leave both as they were.
        foreach (var (command, points, moves) in Moves)
        {
            var show = game.Do(command, "show");
            Assert.True(show.Contains($"Points \"{points}\"") && show.Contains($"Moves \"{moves}\""), command + "\n" + show);
        }
        var end = game.Show();
        foreach (var card in new[] { "(90, 1210) Hearts_K", "(240, 1210) Spades_8", "(390, 1170) Diamonds_9", "(540, 1130) Hearts_7",
            "(690, 1050) Hearts_6", "(690, 1010) Clubs_5", "(690, 970) Diamonds_4", "(690, 930) Spades_3", "(690, 890) Hearts_2",
            "(840, 1010) Diamonds_8", "(840, 970) Clubs_7", "(990, 1010) Spades_5", "(690, 1560) Hearts_A", "Other (240, 1560) Clubs_J" })
            Assert.Contains(card, end);
        // Only the second foundation holds a card: HA, moved there from the first.
        Assert.Equal(new[] { 0, 1, 0, 0 }, PlaceAController.instance.GetModels().Select(m => m.GetCount()));
    }

    [Fact]
    public void EachUndoPutsBackTheLastMove()
    {
        using var game = Start();
        var before = new List<string>();
        // The 22 extra taps turn the 21 cards still in the deck (24 less the three turned by
        // Moves) and then turn the waste back, taking the points from 35 to 20. The state before a
        // command is recorded only when that command changes it.
        foreach (var command in Moves.Select(m => m.Item1).Concat(Enumerable.Repeat("tap 90 1560", 22)))
        {
            var state = State(game);
            game.Do(command);
            if (State(game) != state) before.Add(state);
        }
        Assert.Contains("Points \"20\"", State(game));
        // Each undo must restore the state recorded before the matching change, newest first.
        for (int i = before.Count - 1; i >= 0; i--)
        {
            game.Do("press BackMoveButton");
            Assert.Equal(before[i], State(game));
        }
        // An undo with no move left changes nothing.
        game.Do("press BackMoveButton");
        Assert.Equal(before[0], State(game));
    }

    [Fact]
    public void PlaceRules()
    {
        using var game = Start();
        // Moving C7 onto D8 empties pile 0, so the empty-pile rule can be tested.
        game.Do("drag 90 1340 840 1010");
        // A pile card's grandparent is the object holding the piles, whose children are indexed by
        // pile.
        var piles = BasePlaceController.instance.GetCardViewAtPos(1, 1).transform.parent.parent;
        var a = PlaceAController.instance.GetTransformChild(0).parent;
        // Three fresh views from the prototype: views[0] is the probe, views[1] goes onto a
        // foundation, and views[2] gives the probe a card to carry.
        var views = Enumerable.Range(0, 3).Select(i => ResourcesController.instance.GetCardPrototype().GetComponent<CardObjectView>()).ToArray();
        bool OnPile(string c, int i) { views[0].SetObject(Card(c), Vector2.zero, true); return BasePlaceController.instance.isApply(views[0], piles.GetChild(i).gameObject); }
        bool OnA(string c) { views[0].SetObject(Card(c), Vector2.zero, true); return PlaceAController.instance.isApply(views[0], a.GetChild(0).gameObject); }
        // pile 1 has C5 on top, pile 6 HK, pile 0 is empty
        Assert.Equal(new[] { true, true, false, false, false, false }, new[] { "D4", "H4", "S4", "C4", "D3", "D6" }.Select(c => OnPile(c, 1)));
        // Pile 6's top is HK, so only a black queen goes on it.
        Assert.Equal(new[] { true, true, false, false }, new[] { "SQ", "CQ", "DQ", "HQ" }.Select(c => OnPile(c, 6)));
        // The empty pile 0 takes a king of either colour and nothing else.
        Assert.Equal(new[] { true, true, false }, new[] { "SK", "DK", "SQ" }.Select(c => OnPile(c, 0)));
        Assert.Equal(new[] { true, true, false }, new[] { "HA", "SA", "H2" }.Select(c => OnA(c)));
        views[1].SetObject(Card("HA"), Vector2.zero, true);
        // ApplyBackObject lays HA straight onto foundation 0, after which only H2 follows.
        PlaceAController.instance.ApplyBackObject(views[1], 0);
        Assert.Equal(new[] { true, false, false, false }, new[] { "H2", "D2", "H3", "SA" }.Select(c => OnA(c)));
        // With views[2] as its child, the probe carries a second card, and the foundation refuses
        // it even for H2.
        views[2].transform.parent = views[0].transform;
        Assert.False(OnA("H2"));
    }
}
