using System;
using System.IO;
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
    readonly string savedGame = Path.Combine(Path.GetTempPath(), "numberpuzzle-" + Guid.NewGuid() + ".txt");
    readonly StringWriter console = new StringWriter();

    void NewGame()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", savedGame);
        Console.SetOut(console);
        Player.Launch();
    }

    public void Dispose() => File.Delete(savedGame);

    [Fact]
    public void NewGameShowsTheGuideAFourByFourBoardAndTenCoins()
    {
        NewGame();
        Assert.Equal(4, Player.Board().GetLength(0));
        Assert.InRange(int.Parse(GameFace.Inst.txtTargetNum.text), 5, 7);
        Assert.Matches("^0/[1-9][0-9]*$", GameFace.Inst.txtSumCount.text);
        Assert.True(GameFace.Inst.canvasGuide.activeSelf);
        Assert.Equal("10", GameFace.Inst.txtCoin.text);
        Assert.Contains("AdMob banner shown", console.ToString());
    }
}
