// The rules the slot jobs rest on: reels that scroll by game time, pay lines with wilds and the
// book's scatter, the line cells and outline crossings, the credits limits, the risk results, the
// bonus icon's expansion pay and the base UI hidden in free games.
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SlotRulesTests
{
    #region Helpers

    // One letter per symbol type, in ESymbolType order: the book (wild), the cards, the high symbols.
    private const string Letters = "WTJQKA1234";

    // No line pays on any of the 15 lines and there is no book.
    private const string NoWin = "TJQKA/TJQKA/TJQKA";

    /// <summary>
    /// The slot as the player left it: credits, lines and bet step saved (and a free game of a bonus
    /// with that icon when _BonusType is set), entered from the Lobby.
    /// </summary>
    private static CSlotMachine OpenSlot(int _Credits, int _Lines, int _BetIndex, ESymbolType _BonusType = ESymbolType.ST_INVALID)
    {
        TestApp.Start("Lobby");
        Engine.Wait(2f);
        ObscuredPrefs.SetInt("Credits", _Credits);
        ObscuredPrefs.SetInt("LinesCount", _Lines);
        ObscuredPrefs.SetInt("BetIndex", _BetIndex);
        if (_BonusType != ESymbolType.ST_INVALID)
        {
            ObscuredPrefs.SetBool("IsBonusGameActive", true);
            ObscuredPrefs.SetInt("BonusIconType", (int)_BonusType);
            ObscuredPrefs.SetInt("BonusSpinCount", 1);
        }
        SceneManager.LoadScene("Slot1");
        Engine.Wait(0.5f);
        return TestApp.Find<CSlotMachine>();
    }

    /// <summary>
    /// The reels report the grid (rows top to bottom, one letter per reel) as their symbols finish.
    /// </summary>
    private static void PutGrid(CSlotMachine _Slot, string _Grid)
    {
        string[] Rows = _Grid.Split('/');
        for (int Reel = 0; Reel < CSlotMachine.ReelsCount; Reel++)
        {
            CSymbol[] OnReel = _Slot.BaseReel[Reel].GetComponentsInChildren<CSymbol>();
            for (int Row = 0; Row < CSlotMachine.SymbolsCount; Row++)
            {
                ESymbolType Type = (ESymbolType)Letters.IndexOf(Rows[Row][Reel]);
                _Slot.OnSymbolFinished(Reel, CSlotMachine.SymbolsCount - 1 - Row, OnReel.First(x => x.GetSymbolType() == Type));
            }
        }
    }

    /// <summary>
    /// The grid stops: the last symbol's stop checks the pay lines after the ReelStop clip.
    /// </summary>
    private static void Stop(CSlotMachine _Slot, string _Grid)
    {
        PutGrid(_Slot, _Grid);
        _Slot.OnSymbolStopped(0, 0, null);
        Engine.Wait(1f);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The symbol types on the grid as the reels reported them, rows top to bottom, one letter per reel.
    /// </summary>
    private static string Grid(CSlotMachine _Slot)
    {
        CSymbol[,] Symbols = (CSymbol[,])typeof(CSlotMachine).GetField("m_Symbols", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_Slot);
        return string.Join("/", Enumerable.Range(0, CSlotMachine.SymbolsCount).Select(Row => new string(Enumerable.Range(0, CSlotMachine.ReelsCount)
            .Select(Reel => Letters[(int)Symbols[Reel, CSlotMachine.SymbolsCount - 1 - Row].GetSymbolType()]).ToArray())));
    }

    #endregion

    #region Spin

    // The reels scroll by game time: the same spin lands on the same grid at half the frame rate.
    [Fact]
    public void SpinLandsOnTheSameGridAtAnyFrameRate()
    {
        string[] Grids = new[] { 40, 20 }.Select(FrameRate =>
        {
            CSlotMachine Slot = OpenSlot(1000, 3, 1);
            Application.targetFrameRate = FrameRate;
            UnityEngine.Random.InitState(7);
            TestApp.Tap("SpinButton");
            Engine.Wait(8f);
            return Grid(Slot);
        }).ToArray();

        Assert.Equal(Grids[0], Grids[1]);
    }

    #endregion

    #region Pay Lines

    // Bet 2 on the 3 row lines. H4 pays 10/100/1000 for 2/3/4, K 40 for 4; books pay 2/20/200 for
    // 3/4/5 times bet and lines, as a scatter anywhere and as a line of books.
    [Theory]
    [InlineData("TJQKA/444KA/TJQKA", 200)]
    [InlineData("TJQKA/44J44/TJQKA", 20)]
    [InlineData("TJQKA/4W44A/TJQKA", 2000)]
    [InlineData("TJQKA/WWWKA/TJQKA", 80 + 12)]
    [InlineData("TJQKA/WWWWW/TJQKA", 1200 + 1200)]
    [InlineData("WJQKA/TJWKA/TJQKW", 12)]
    [InlineData("WJQKA/TJQKW/TJQKA", 0)]
    public void PayLinesPayLeftToRightWithBooksAsWildsAndScatter(string _Grid, int _Win)
    {
        CSlotMachine Slot = OpenSlot(1000, 3, 1);

        Stop(Slot, _Grid);

        Assert.Equal(_Win.ToString(), TestApp.TextOf("WinText"));
        Assert.Equal(_Win, Slot.GetWinSum());
    }

    [Fact]
    public void ThreeBooksStartTenFreeGames()
    {
        CSlotMachine Slot = OpenSlot(1000, 3, 1);

        Stop(Slot, "WJQKA/TJWKA/TJQKW");
        Engine.Wait(4f);

        Assert.NotNull(TestApp.Object("BonusPanel"));
        Assert.Equal("10", TestApp.TextOf("BonusSpinCountText"));
        Assert.True(Slot.IsBonusGameActive());
        Assert.True(ObscuredPrefs.GetBool("IsBonusGameActive"));
    }

    // The scene's lines by row (0 = top) per reel; a cell's y counts from the bottom row.
    [Theory]
    [InlineData(3, "21012")]
    [InlineData(7, "22100")]
    [InlineData(9, "10121")]
    public void LineCellsComeFromTheGrid(int _Line, string _Ys)
    {
        TestApp.Start("Slot1");

        Vector2[] Cells = TestApp.Find<CPayLineConfig>().GetLineCells(_Line);

        Assert.Equal(Enumerable.Range(0, 5).Select(x => new Vector2(x, _Ys[x] - '0')), Cells);
    }

    // Segments relative to a cell's outline (a 1.28 box): the first crossed edge in the order
    // top, right, bottom, left, or zero when the segment misses the box.
    [Theory]
    [InlineData(-2f, 0.1f, 2f, 0.1f, true, 0.64f, 0.1f)]
    [InlineData(0f, 2f, 0.2f, -2f, true, 0.068f, 0.64f)]
    [InlineData(-2f, 1f, 2f, 1.2f, false, 0f, 0f)]
    [InlineData(-2f, 0f, -1f, 0f, false, 0f, 0f)]
    public void OutlineCrossingIsWhereASegmentMeetsTheBox(float _X1, float _Y1, float _X2, float _Y2, bool _IsCrossing, float _X, float _Y)
    {
        TestApp.Start("Slot1");
        COutLine OutLine = Engine.Objects.Select(x => x.GetComponent<COutLine>()).First(x => x != null);
        Vector2 Center = OutLine.transform.position;

        Vector2 Point = OutLine.GetCrossingPoint(Center + new Vector2(_X1, _Y1), Center + new Vector2(_X2, _Y2));

        Vector2 Expected = _IsCrossing ? Center + new Vector2(_X, _Y) : Vector2.zero;
        Assert.True((Point - Expected).sqrMagnitude < 1e-6f, "crossing at " + Point + ", expected " + Expected);
    }

    #endregion

    #region Credits And Risk

    // After a spin the bet comes down first, then the lines; with no bet left, the game is over.
    [Theory]
    [InlineData(20, 2, "1", "15", false)]
    [InlineData(10, 0, "1", "10", false)]
    [InlineData(0, 0, "1", "15", true)]
    public void BetAndLinesComeDownToTheCredits(int _Credits, int _BetIndex, string _Bet, string _Lines, bool _IsGameOver)
    {
        CSlotMachine Slot = OpenSlot(_Credits, 15, _BetIndex);

        Stop(Slot, NoWin);

        Assert.Equal(_Bet, TestApp.TextOf("BetLineText"));
        Assert.Equal(_Lines, TestApp.TextOf("LinesText"));
        Assert.Equal(_IsGameOver, TestApp.Object("GameOverMenuPanel") != null);
        Assert.Equal(!_IsGameOver, TestApp.IsInteractable("SpinButton"));
    }

    // The player's card against the dealer's: higher doubles the win, lower loses it, equal keeps it.
    [Theory]
    [InlineData(1, "400")]
    [InlineData(-1, "0")]
    [InlineData(0, "200")]
    public void RiskCardDoublesLosesOrKeepsTheWin(int _Than, string _Win)
    {
        CSlotMachine Slot = OpenSlot(1000, 3, 1);
        Stop(Slot, "TJQKA/444KA/TJQKA");
        TestApp.Tap("RiskButton");
        Engine.Wait(2f);
        CRiskGame Risk = TestApp.Find<CRiskGame>();

        Risk.OnCardOpened(Risk.DealerCard.GetCardType() + _Than);
        Engine.Wait(1f);

        bool IsLost = _Than < 0;
        Assert.Equal(_Win, TestApp.TextOf("WinText"));
        Assert.Equal(!IsLost, TestApp.Object("RiskButton") != null);
        Assert.Equal(IsLost, TestApp.Object("CloseRiskButton") != null);
        Assert.Equal(!IsLost, TestApp.IsInteractable("TakeButton"));
        Assert.Empty(Engine.Errors);
    }

    #endregion

    #region Bonus Game

    // In a free game the bonus icon on N reels pays cost(N) x bet on each of the 3 lines:
    // H1 on 2 reels 5 x 2 x 3 (twice on one reel counts that reel once), on 3 reels 30 x 2 x 3;
    // the ace needs 3 reels.
    [Theory]
    [InlineData(ESymbolType.ST_HIGH_1, "1JQKA/TJQK1/TJQKA", 30)]
    [InlineData(ESymbolType.ST_HIGH_1, "1JQKA/TJ1KA/TJQK1", 180)]
    [InlineData(ESymbolType.ST_HIGH_1, "1JQKA/1JQK1/TJQKA", 30)]
    [InlineData(ESymbolType.ST_ACE, "AJQK2/TJAK2/TJQK2", 0)]
    public void BonusIconExpandsAndPaysOnEveryLine(ESymbolType _Icon, string _Grid, int _Win)
    {
        CSlotMachine Slot = OpenSlot(1000, 3, 1, _Icon);
        FieldInfo Spinning = typeof(CSlotMachine).GetField("m_SpinedSymbolsCount", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int Frame = 0; Frame < 1000 && (int)Spinning.GetValue(Slot) > 0; Frame++)
        {
            Engine.Frame();
        }

        // Every symbol has stopped and the pay lines wait for the ReelStop clip: the grid is set now.
        PutGrid(Slot, _Grid);
        Engine.Wait(5f);

        Assert.Equal(_Win.ToString(), TestApp.TextOf("BonusWinText"));
        Assert.Empty(Engine.Errors);
    }

    // The base UI's animator state leaves it inactive in free games; it is back after the feature win.
    [Fact]
    public void BaseButtonsAreGoneInFreeGamesAndBackAfterTheFeatureWin()
    {
        CSlotMachine Slot = OpenSlot(1000, 3, 1, ESymbolType.ST_HIGH_1);
        Assert.Null(TestApp.Object("SpinButton"));

        Engine.Wait(15f);
        Assert.False(Slot.IsBonusGameActive());
        TestApp.Tap("TakeButton");
        TestApp.Tap("SpinButton");
        Assert.Equal(994, TestApp.Credits());
    }

    #endregion
}
