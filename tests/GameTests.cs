/*
 * Drives the game through Player.Launch and text commands sent to Player.Run ("press" a button,
 * "swipe" between two cells), then checks the UI exposed by GameFace.Inst, values saved through
 * Common, and messages written to a captured console. Each test begins with NewGame, which points
 * saving at a fresh temp file, seeds saved keys, captures the console and launches; Dispose
 * deletes that file. Cells and Runs work out board geometry so tests can find runs that hit the
 * target without knowing the random digits. State lives in statics, so values must be seeded
 * before Launch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game's scripts through the example's scene builder and input, each test a fresh
/// start with its own saved game.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// The Guid makes the path unique to each test instance, so saved keys never carry over between
    /// tests.
    /// </summary>
    readonly string savedGame = Path.Combine(Path.GetTempPath(), "numberpuzzle-" + Guid.NewGuid() + ".txt");
    /// <summary>
    /// Gathers everything written to Console after NewGame; assertions search it for ad, sound and
    /// URL messages.
    /// </summary>
    readonly StringWriter console = new StringWriter();

    static GameFace Face => GameFace.Inst;
    static int Target => int.Parse(Face.txtTargetNum.text);

    void NewGame(params (string key, int value)[] saved)
    {
        // The order matters: the path is set first, then keys are seeded, then the console is
        // captured, and only then does the game launch and read them.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", savedGame);
        foreach ((string key, int value) in saved)
            Common.SetInt(key, value);
        // Captured before Launch so start-up messages such as the banner being shown are caught.
        Console.SetOut(console);
        Player.Launch();
    }

    public void Dispose() => File.Delete(savedGame);

    static void Press(string button) => Player.Run("press " + button);
    static void Swipe(int[] run) => Player.Run("swipe " + string.Join(" ", run));
    static TextMeshPro Cell(int r, int c) => Player.Board()[r, c].GetComponentInChildren<TextMeshPro>();
    static int Digit(int r, int c) => int.Parse(Cell(r, c).text);
    /// <summary>
    /// A drawn segment is a LineRenderer with exactly two positions; renderers with any other count
    /// are ignored.
    /// </summary>
    static int LinesDrawn => UnityEngine.Object.FindObjectsOfType<LineRenderer>().Count(l => l.positionCount == 2);

    /// <summary>The cells from one end of a drag to the other that lie on an n x n board.</summary>
    static List<(int r, int c)> Cells(int n, int[] run)
    {
        // dr and dc are each -1, 0 or 1, and steps is the longer axis distance. For {0,1,0,6} on n
        // = 4: dr = 0, dc = 1, steps = 5, and TakeWhile stops at (0,4), leaving (0,1), (0,2),
        // (0,3).
        int dr = Math.Sign(run[2] - run[0]), dc = Math.Sign(run[3] - run[1]);
        int steps = Math.Max(Math.Abs(run[2] - run[0]), Math.Abs(run[3] - run[1]));
        return Enumerable.Range(0, steps + 1).Select(k => (r: run[0] + k * dr, c: run[1] + k * dc))
            .TakeWhile(cell => cell.r >= 0 && cell.r < n && cell.c >= 0 && cell.c < n).ToList();
    }

    /// <summary>Every straight run of two or more cells: along rows, columns and both diagonals.</summary>
    static IEnumerable<int[]> Runs(int n)
    {
        // k starts at 1, so every run has at least two cells, and overlapping runs are all listed:
        // row 0 yields (0,0)-(0,1), (0,0)-(0,2), (0,0)-(0,3) and so on. The loop on k stops when
        // the far end leaves the board.
        foreach ((int dr, int dc) in new[] { (0, 1), (1, 0), (1, 1), (1, -1) })
            for (int r = 0; r < n; r++)
                for (int c = 0; c < n; c++)
                    for (int k = 1; r + k * dr < n && c + k * dc >= 0 && c + k * dc < n; k++)
                        yield return new[] { r, c, r + k * dr, c + k * dc };
    }

    /// <summary>
    /// Swipes runs in order until the counter reads "1/", so every miss before the hit is also
    /// played. Assumes the count starts at zero; First throws if no run hits.
    /// </summary>
    static int[] FindOneRun() =>
        Runs(4).First(run => { Swipe(run); return Face.txtSumCount.text.StartsWith("1/"); });

    static void CompleteLevel()
    {
        // TakeWhile is checked lazily before each swipe, so swiping stops right after the run that
        // finishes the level.
        foreach (int[] run in Runs(Player.Board().GetLength(0)).TakeWhile(_ => !Face.canvasSS.activeSelf))
            Swipe(run);
        Assert.True(Face.canvasSS.activeSelf);
    }

    [Fact]
    public void NewGameShowsTheGuideAFourByFourBoardAndTenCoins()
    {
        NewGame();
        Assert.Equal(4, Player.Board().GetLength(0));
        Assert.InRange(Target, 5, 7);
        Assert.Matches("^0/[1-9][0-9]*$", Face.txtSumCount.text);
        Assert.True(Face.canvasGuide.activeSelf);
        Assert.Equal("10", Face.txtCoin.text);
        Assert.Contains("AdMob banner shown", console.ToString());
    }

    [Theory]
    [InlineData(1, 0, 1, 2)]
    [InlineData(2, 3, 2, 1)]
    [InlineData(0, 1, 3, 1)]
    [InlineData(3, 2, 1, 2)]
    [InlineData(0, 0, 2, 2)]
    [InlineData(0, 3, 3, 0)]
    [InlineData(3, 0, 1, 2)]
    [InlineData(3, 3, 1, 1)]
    [InlineData(0, 1, 0, 6)]
    public void SwipeShowsTheSumOfTheDigitsUnderTheDrag(int r1, int c1, int r2, int c2)
    {
        NewGame();
        // Expected digits come from the same clipping Cells applies, so the off-board drag
        // {0,1,0,6} expects three digits.
        int[] digits = Cells(4, new[] { r1, c1, r2, c2 }).Select(cell => Digit(cell.r, cell.c)).ToArray();
        Player.Run($"swipe {r1} {c1} {r2} {c2}");
        Assert.Equal(string.Join(" + ", digits) + " = " + digits.Sum(), Face.txtShow.text);
    }

    [Fact]
    public void ARunOnTargetCountsOnceAndKeepsItsLine()
    {
        NewGame();
        // The counter text is kept to show that later swipes leave it unchanged.
        int[] run = FindOneRun();
        string found = Face.txtSumCount.text;
        Assert.Contains("sound touch", console.ToString());
        Assert.Equal(1, LinesDrawn);

        // The same cells dragged in reverse must not count a second time.
        Swipe(new[] { run[2], run[3], run[0], run[1] });
        // The first run whose digit sum differs from the target; it must add neither a count nor a
        // line.
        Swipe(Runs(4).First(miss => Cells(4, miss).Sum(cell => Digit(cell.r, cell.c)) != Target));
        Assert.Equal(found, Face.txtSumCount.text);
        Assert.Equal(1, LinesDrawn);
    }

    [Fact]
    public void FindingEveryRunCompletesTheLevel()
    {
        NewGame();
        CompleteLevel();
        Assert.Equal("You've completed 1 out of 350 levels.", Face.txtLevel.text);
        // Finishing the first level raises the coins from 10 to 11 and the saved level from 0 to
        // 1.
        Assert.Equal(11, Common.GetInt(Common.KEY_COIN));
        Assert.Equal(1, Common.GetInt(Common.KEY_CURR_LEVEL));
        string output = console.ToString();
        // The banner must have been hidden after it was last shown.
        Assert.True(output.LastIndexOf("AdMob banner hidden") > output.LastIndexOf("AdMob banner shown"));
        Assert.Contains("AdMob interstitial shown", output);
    }

    [Fact]
    public void NextLoadsANewBoard()
    {
        NewGame();
        CompleteLevel();
        Press("BtnNext");
        Assert.False(Face.canvasSS.activeSelf);
        Assert.Matches("^0/[1-9][0-9]*$", Face.txtSumCount.text);
        Assert.Equal("11", Face.txtCoin.text);
    }

    [Fact]
    public void AHintShowsANotYetFoundRunInRedUntilTheNextTouch()
    {
        NewGame();
        List<(int r, int c)> found = Cells(4, FindOneRun());
        Press("BtnHint");
        Assert.True(Face.canvasHint.activeSelf);
        Assert.False(Face.btnHint.gameObject.activeSelf);

        Press("BtnShowHintYes");
        // Scans the whole board in row-major order for cells painted Common.red.
        List<(int r, int c)> red = (from r in Enumerable.Range(0, 4) from c in Enumerable.Range(0, 4)
                                    where Cell(r, c).color.Equals((Color)Common.red) select (r, c)).ToList();
        // Starting from 10 coins, the hint takes all of them.
        Assert.Equal("0", Face.txtCoin.text);
        Assert.Equal(Target, red.Sum(cell => Digit(cell.r, cell.c)));
        // Tuples sort by row, then by column, matching the scan order, so the two lists are equal
        // only if the hint repeated the run already found.
        Assert.NotEqual(found.OrderBy(cell => cell), red);

        // The touch comes while the run shows white, so the blink's last step paints it red again.
        Engine.Run(0.4f);
        // A zero-length swipe on a corner serves as the next touch.
        Player.Run("swipe 0 0 0 0");
        Assert.DoesNotContain(red, cell => Cell(cell.r, cell.c).color.Equals((Color)Common.red));
        Assert.True(Face.btnHint.gameObject.activeSelf);
    }

    [Fact]
    public void DecliningTheHintKeepsTheCoins()
    {
        NewGame();
        Press("BtnHint");
        Press("BtnShowHintNo");
        Assert.False(Face.canvasHint.activeSelf);
        Assert.True(Face.btnHint.gameObject.activeSelf);
        Assert.Equal("10", Face.txtCoin.text);
    }

    [Fact]
    public void AHintWithTooFewCoinsIsRefused()
    {
        // Nine coins is one short of the hint's cost seen above.
        NewGame((Common.KEY_FIRST_PLAY, 1), (Common.KEY_COIN, 9));
        Press("BtnHint");
        Assert.True(Face.canvasNotEnoughCoin.activeSelf);
        Press("BtnNotEnoughCoin_OK");
        Assert.False(Face.canvasNotEnoughCoin.activeSelf);
        Assert.Equal(9, Common.GetInt(Common.KEY_COIN));
    }

    [Theory]
    [InlineData(0, "Unity Ads rewarded video played", "AdMob", false)]
    [InlineData(1, "AdMob rewarded video played", "Unity Ads", false)]
    [InlineData(1, "AdMob rewarded video played", "Unity Ads", true)]
    public void AWatchedVideoGivesTenCoins(int rewardCount, string played, string notPlayed, bool noNetworkAtStart)
    {
        // While this flag is set, the AdMob video load fails.
        GoogleMobileAds.Api.RewardBasedVideoAd.offline = noNetworkAtStart;
        NewGame((Common.KEY_REWARD_COUNT, rewardCount));
        if (noNetworkAtStart)
        {
            // The first AdMob load failed: that turn shows nothing, and the next AdMob turn plays.
            GoogleMobileAds.Api.RewardBasedVideoAd.offline = false;
            Press("BtnMoreHint");
            Press("BtnWatchVid");
            Assert.Equal("10", Face.txtCoin.text);
            Press("BtnNo");
            // Restores the count so the next turn again picks the same network.
            Common.SetInt(Common.KEY_REWARD_COUNT, rewardCount);
        }
        Press("BtnMoreHint");
        Assert.True(Face.canvasWatchVid.activeSelf);
        Press("BtnWatchVid");
        Assert.Contains(played, console.ToString());
        Assert.DoesNotContain(notPlayed + " rewarded", console.ToString());
        // 10 starting coins plus the 10-coin reward.
        Assert.Equal("20", Face.txtCoin.text);
        Assert.False(Face.canvasWatchVid.activeSelf);
    }

    [Fact]
    public void DecliningTheVideoGivesNoCoins()
    {
        NewGame();
        Press("BtnMoreHint");
        Press("BtnNo");
        Assert.False(Face.canvasWatchVid.activeSelf);
        Assert.Equal(10, Common.GetInt(Common.KEY_COIN));
    }

    [Fact]
    public void RateOpensTheStore()
    {
        NewGame();
        CompleteLevel();
        Press("BtnRate");
        Assert.Contains("open URL " + Common.androidUrl, console.ToString());
    }

    [Fact]
    public void CloseGuideHidesTheGuide()
    {
        NewGame();
        Press("BtnCloseGuide");
        Assert.False(Face.canvasGuide.activeSelf);
    }

    [Theory]
    [InlineData(0, 5, 7)]
    [InlineData(5, 5, 9)]
    [InlineData(10, 8, 14)]
    [InlineData(15, 15, 19)]
    [InlineData(20, 20, 24)]
    [InlineData(25, 5, 24)]
    public void TheSavedLevelSetsTheTargetAndTheTargetTheBoard(int level, int lowest, int highest)
    {
        NewGame((Common.KEY_CURR_LEVEL, level));
        Assert.InRange(Target, lowest, highest);
        // The board size follows the target: under 10 gives 4, under 15 gives 5, under 20 gives 6,
        // otherwise 7. So level 10, with a target from 8 to 14, may get a 4 or a 5 board.
        Assert.Equal(Target < 10 ? 4 : Target < 15 ? 5 : Target < 20 ? 6 : 7, Player.Board().GetLength(0));
    }

    [Fact]
    public void TheLastLevelIsPlayedAgainOnceCompleted()
    {
        // Levels are saved from zero, so 349 is the last of the 350.
        NewGame((Common.KEY_FIRST_PLAY, 1), (Common.KEY_CURR_LEVEL, 349));
        CompleteLevel();
        Assert.Equal("You've completed 350 out of 350 levels.", Face.txtLevel.text);
        // After the last level is completed, the saved level stays at 349 instead of moving on.
        Assert.Equal(349, Common.GetInt(Common.KEY_CURR_LEVEL));
    }
}
