/*
 * Drives the game end to end through the scene's text commands, then checks labels, stored
 * preferences and printed console lines. Each test gets a fresh instance: the constructor captures
 * console output, wipes stored preferences and builds a new scene, so lives, hints and scores from
 * one test don't reach the next. Process-wide console and engine state are why the assembly
 * attribute runs tests one at a time. Helpers turn tiles into tap commands, and MatchJoinablePair
 * assumes the first two entries of list_item form a joinable pair, which the removal and scoring
 * tests confirm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine's state is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game, then the rules they rest on, through the example's scene and commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Sounds, ads, leaderboard and store actions are checked only through lines printed here, so
    /// assertions search this text.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    MainController game;

    public GameTests()
    {
        // Redirecting before Open also captures the lines printed while the scene is built.
        Console.SetOut(output);
        // Wiping the store first means opening values, such as the 5 hints and 5 lives asserted
        // later, come from a clean start and not from an earlier test.
        PlayerPrefs.DeleteAll();
        Open();
    }

    /// <summary>
    /// Also called in the middle of tests to act as a restart that keeps stored preferences, as the
    /// mute and web tests do.
    /// </summary>
    void Open()
    {
        game = Scene.Build();
        // Advances the freshly built scene by half a second of engine time before any command is
        // given.
        Scene.Run(0.5f);
    }

    void Do(string command) => Scene.Command(game, command);

    /// <summary>
    /// Taps use the tile's current board coordinates, so a tile that a shifting mode has moved is
    /// tapped where it now sits.
    /// </summary>
    void Tap(AnimalItemController tile) => Do("tap " + tile.xPos + " " + tile.yPos);

    void MatchJoinablePair()
    {
        AnimalItemController first = game.list_item[0], second = game.list_item[1];
        Tap(first);
        Tap(second);
    }

    List<AnimalItemController> Tiles => Scene.Tiles(game).ToList();

    [Fact]
    public void OpeningBuildsABoardOfPairsWithTheStoredHints()
    {
        Assert.Equal(80, Tiles.Count);
        // Every animal type appears an even number of times, so the 80 tiles can form 40 pairs.
        Assert.All(Tiles.GroupBy(tile => tile.animalType), type => Assert.Equal(0, type.Count() % 2));
        Assert.Equal("animal " + Tiles[0].animalType, Tiles[0].spr_Animal.spriteName);
        Assert.Equal("5", game.lbl_count_hint.text);
        Assert.True(game.lbl_start.color.a < 1);
        Assert.True(game.Btn_RewardVideo.transform.localScale.x > 1);
    }

    [Fact]
    public void StartBeginsARoundWithTheStoredLives()
    {
        Do("start");
        Assert.False(game.StartGameBoard.activeSelf);
        Assert.Equal("5", game.lbl_Life.text);
        Assert.Equal("1 / 18", game.lbl_Level.text);
        Assert.Equal("0", game.lbl_Score.text);
        Assert.True(game.spr_FGTimer.fillAmount < 1);
    }

    [Fact]
    public void AJoinablePairIsRemovedAndScored()
    {
        Do("start");
        AnimalItemController first = game.list_item[0];
        MatchJoinablePair();
        Assert.Equal(78, Tiles.Count);
        Assert.DoesNotContain(first, Tiles);
        // One match with no combo is worth 10 points.
        Assert.Equal("10", game.lbl_Score.text);
    }

    [Fact]
    public void APairOfTwoTypesIsRefused()
    {
        Do("start");
        // Picks a second tile of a different type, so only the type rule can refuse the pair.
        AnimalItemController first = Tiles[0], second = Tiles.First(tile => tile.animalType != first.animalType);
        Tap(first);
        Tap(second);
        Assert.False(first.spr_Selected.enabled || second.spr_Selected.enabled);
        Assert.Equal("0", game.lbl_Score.text);
        Assert.Equal(80, Tiles.Count);
        // Sound 2 is the refusal sound; the hint test uses it the same way.
        Assert.Contains("plays sound 2", output.ToString());
    }

    [Theory]
    [InlineData(10, 1, true)]
    [InlineData(10, 8, false)]
    public void APairIsJoinedOnlyByALineOfAtMostThreeRuns(int x, int y, bool joined)
    {
        // On the full board, (1, 1) reaches (10, 1) up, along the border and down, but (10, 8) only
        // with a fourth run.
        Do("start");
        // Giving both cells the same type 99 leaves the shape of the connecting line as the only
        // thing that decides the match.
        game.listAnimals[1, 1].animalType = game.listAnimals[x, y].animalType = 99;
        game.listAnimals[1, 1].gameObject.SendMessage("OnClick");
        game.listAnimals[x, y].gameObject.SendMessage("OnClick");
        // A joined pair draws 10 path pieces under wayParent, and a refused one draws none.
        Assert.Equal(joined ? 10 : 0, game.wayParent.Cast<Transform>().Count());
        // Half a second later the path is cleared and a joined pair is scored and removed.
        Scene.Run(0.5f);
        Assert.Equal(joined ? "10" : "0", game.lbl_Score.text);
        Assert.Equal(joined ? 78 : 80, Tiles.Count);
        Assert.Empty(game.wayParent.Cast<Transform>());
    }

    [Fact]
    public void MatchesWithinTwoSecondsRaiseTheCombo()
    {
        Do("start");
        MatchJoinablePair();
        MatchJoinablePair();
        // The second match comes within two seconds and is worth 20, so the total is 10 + 20 = 30.
        Assert.Equal("30", game.lbl_Score.text);
    }

    [Theory]
    [InlineData(GAME_MODE.TOP_TO_BOT, 0, 1)]
    [InlineData(GAME_MODE.BOT_TO_TOP, 0, -1)]
    [InlineData(GAME_MODE.LEFT_TO_RIGHT, 1, 0)]
    [InlineData(GAME_MODE.RIGHT_TO_LEFT, -1, 0)]
    public void AShiftingModeSlidesTilesTowardItsSide(GAME_MODE mode, int dx, int dy)
    {
        game.gameMode = mode;
        Do("start");
        AnimalItemController first = game.list_item[0];
        // The neighbour on the far side of first from the mode's direction; for TOP_TO_BOT (dx 0,
        // dy 1) that is cell (x, y - 1).
        AnimalItemController behind = game.listAnimals[first.xPos - dx, first.yPos - dy];
        int x = first.xPos, y = first.yPos;
        MatchJoinablePair();
        // Three seconds lets the sliding finish before positions are read.
        Do("wait 3");
        HashSet<(int, int)> cells = Tiles.Select(tile => (tile.xPos, tile.yPos)).ToHashSet();
        Assert.Equal(78, cells.Count);
        // No tile has an empty cell of the board on the mode's side of it.
        Assert.All(cells, cell => Assert.True(cells.Contains((cell.Item1 + dx, cell.Item2 + dy))
            || cell.Item1 + dx < 1 || cell.Item1 + dx > 10 || cell.Item2 + dy < 1 || cell.Item2 + dy > 8));
        // If that neighbour survives and isn't the matched partner, it must have left its starting
        // cell (x - dx, y - dy).
        if (behind != null && behind != game.list_item[1] && Tiles.Contains(behind))
            Assert.NotEqual((x - dx, y - dy), (behind.xPos, behind.yPos));
    }

    [Fact]
    public void AStuckBoardCostsALifeAReshuffleAndWithNoneLeftTheGame()
    {
        Do("start");
        AnimalItemController first = game.list_item[0], second = game.list_item[1];
        // Giving every other tile its own type, counting up from 100, leaves no pair once the
        // first match is made.
        int type = 100;
        foreach (AnimalItemController tile in Tiles.Where(tile => tile != first && tile != second))
            tile.animalType = type++;
        MatchJoinablePair();
        // The stuck board costs one life, taking 5 down to 4, and plays sound 5.
        Assert.Equal(4, PlayerPrefs.GetInt("life"));
        Assert.Contains("plays sound 5", output.ToString());
        Do("wait 3");
        // Each reshuffle keeps the unique types and stays stuck, so the remaining lives drain to 0
        // and the game ends.
        Assert.Equal(0, PlayerPrefs.GetInt("life"));
        Assert.True(game.UI_GameOver.activeSelf);
        Assert.Empty(Tiles);
        Assert.Single(output.ToString().Split('\n'), line => line.Contains("StartApp full-screen ad"));
    }

    [Fact]
    public void ClearingALevelRewardsAndNextBuildsTheNextModesBoard()
    {
        Do("start");
        int life = 0, score = 0;
        // Bounded at 80 steps, more than the 40 matches an 80-tile board needs. Life and score are
        // read before each step, so they hold the values from just before the level was cleared.
        for (int match = 0; match < 80 && !game.UI_NextLevel.activeSelf; match++)
        {
            life = PlayerPrefs.GetInt("life");
            score = int.Parse(game.lbl_Score.text);
            if (game.list_item.Count == 0)
                Do("wait 0.5");
            else
                MatchJoinablePair();
        }
        Assert.True(game.UI_NextLevel.activeSelf);
        Assert.Empty(Tiles);
        // Clearing the level adds one life and raises hints from 5 to 7.
        Assert.Equal(life + 1, PlayerPrefs.GetInt("life"));
        Assert.Equal(7, PlayerPrefs.GetInt("count_hint"));
        // The last match and about 100 seconds left, at 10 a second.
        Assert.True(int.Parse(game.lbl_Score.text) - score >= 1010);
        Assert.Equal("Score: " + game.lbl_Score.text, game.lbl_score_next_level.text);
        Assert.Contains("AdMob interstitial _ANDROID_INTERSTITIAL_ID_", output.ToString());
        Do("next");
        Assert.False(game.UI_NextLevel.activeSelf);
        Assert.Equal(80, Tiles.Count);
        Assert.Equal("2 / 18", game.lbl_Level.text);
        // The board built after level one uses TOP_TO_BOT.
        Assert.Equal(GAME_MODE.TOP_TO_BOT, game.gameMode);
    }

    [Fact]
    public void TheWiderBoardFromLevelTenGetsTimeForItsPairs()
    {
        Do("start");
        // Plays through levels until the board has 112 tiles, capped at 2000 steps. It waits
        // whenever the stored pair points at a tile that is no longer on the board.
        for (int step = 0; step < 2000 && Tiles.Count != 112; step++)
        {
            if (game.UI_NextLevel.activeSelf)
                Do("next");
            else if (game.list_item.Count == 0 || !Tiles.Contains(game.list_item[0]))
                Do("wait 0.5");
            else
                MatchJoinablePair();
        }
        Assert.Equal("10 / 18", game.lbl_Level.text);
        Assert.Equal(112, Tiles.Count);
        // 56 pairs at 2.5 seconds each.
        Do("wait 130");
        Assert.False(game.UI_GameOver.activeSelf);
    }

    [Fact]
    public void RunningOutOfTimeEndsTheRoundAndReplayStartsOver()
    {
        Do("start");
        MatchJoinablePair();
        Do("wait 101");
        Assert.True(game.UI_GameOver.activeSelf);
        Assert.Equal("Score: 10", game.lbl_score_gameover.text);
        // The key name is used exactly as the game stores it.
        Assert.Equal(10, PlayerPrefs.GetInt("HightScore"));
        Assert.Contains("StartApp full-screen ad", output.ToString());
        Assert.Empty(Tiles);
        Do("replay");
        Assert.False(game.UI_GameOver.activeSelf);
        Assert.Equal(80, Tiles.Count);
        Assert.Equal("0", game.lbl_Score.text);
    }

    [Fact]
    public void AHintMarksAJoinablePairOnlyAfterAMatchAndWhileHintsAreLeft()
    {
        Do("start");
        // A hint asked for before any match is refused and spends nothing.
        Do("hint");
        Assert.Equal(5, PlayerPrefs.GetInt("count_hint"));
        MatchJoinablePair();
        Do("hint");
        Assert.Equal(4, PlayerPrefs.GetInt("count_hint"));
        Assert.Equal("4", game.lbl_count_hint.text);
        Assert.True(game.list_item[0].spr_Hint.enabled && game.list_item[1].spr_Hint.enabled);
        // Asking again while a hint is showing spends nothing and plays no refusal sound.
        Do("hint");
        Assert.Equal(4, PlayerPrefs.GetInt("count_hint"));
        Assert.DoesNotContain("plays sound 2", output.ToString());
        // With no hints stored, the request plays the refusal sound.
        PlayerPrefs.SetInt("count_hint", 0);
        Do("hint");
        Assert.Contains("plays sound 2", output.ToString());
    }

    [Fact]
    public void PauseStopsTimeUntilResume()
    {
        Do("start");
        Do("pause");
        // Taken after pausing; five seconds of waiting must leave it unchanged.
        float fill = game.spr_FGTimer.fillAmount;
        Do("wait 5");
        Assert.True(game.UI_Pausegame.activeSelf);
        Assert.Equal(fill, game.spr_FGTimer.fillAmount);
        Do("resume");
        Assert.False(game.UI_Pausegame.activeSelf);
        Assert.True(game.spr_FGTimer.fillAmount < fill);
    }

    [Fact]
    public void MusicMuteIsKeptForTheNextStart()
    {
        Do("music");
        Assert.True(SoundManager.Instance.sound.mute && SoundManager.Instance.music.mute);
        // Reopening must read the stored mute and show the music-off state.
        Open();
        Assert.True(SoundManager.Instance.sound.mute && SoundManager.Instance.music.mute);
        Assert.False(game.music_on.activeSelf);
        Do("music");
        Assert.False(SoundManager.Instance.music.mute);
    }

    [Fact]
    public void LeaderboardReportsTheStoredScore()
    {
        PlayerPrefs.SetInt("HightScore", 123456);
        Do("leaderboard");
        Assert.Contains("Leaderboard matchgame.highscore: best 123456", output.ToString());
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        Do("rate");
        Assert.Contains("Opens market://details?id=com.example.matchgame", output.ToString());
    }

    [Fact]
    public void AWatchedVideoAddsTwoLives()
    {
        // A video watched before starting adds 2 lives to the stored 5, so the round opens with 7,
        // and a second video brings the store to 9.
        Do("video");
        Do("start");
        Assert.Equal("7", game.lbl_Life.text);
        Do("video");
        Assert.Equal(9, PlayerPrefs.GetInt("life"));
    }

    [Fact]
    public async Task EventsArePutToTheWebGameApi()
    {
        // Port 0 lets the system pick a free port; it is released so HttpListener can claim the
        // same number.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Set only around Open so the scene built here reports to the listener, then cleared so
        // later Opens send nothing.
        Environment.SetEnvironmentVariable("WEBGAME_URL", url + "log");
        Open();
        Environment.SetEnvironmentVariable("WEBGAME_URL", null);
        Task<HttpListenerContext> received = listener.GetContextAsync();
        // Racing a 10-second delay makes the test fail instead of hang if no request arrives.
        Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
        HttpListenerContext context = await received;
        Assert.Equal("PUT", context.Request.HttpMethod);
        // The body is form-encoded, so the space in PLAY GAME arrives as '+'.
        Assert.Equal("content=PLAY+GAME&type=TRACKING", new StreamReader(context.Request.InputStream).ReadToEnd());
        context.Response.Close();
    }

    [Fact]
    public void BackShowsTheLoadedAdThenQuits()
    {
        // The first back is handled by showing an ad and returns true; the second returns false
        // and sets the quit flag.
        Assert.True(Scene.Command(game, "back"));
        Assert.Contains("StartApp ad on Back, for StartAppBackPlugin", output.ToString());
        Assert.False(Scene.Command(game, "back"));
        Assert.True(EngineHost.quit);
    }

    [Fact]
    public void GencodeWritesTheStartAppDataFile()
    {
        // A temporary working directory receives the file written at the relative path.
        string before = Directory.GetCurrentDirectory(), folder = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(folder);
        try
        {
            Do("gencode");
            // Running it twice and then matching the exact text shows a second run leaves the same
            // contents.
            Do("gencode");
            Assert.Equal("applicationId=_START_APP_ANDROID_APP_ID_\nreturnAds=true", File.ReadAllText("Assets/Resources/StartAppData.txt"));
        }
        finally
        {
            // The old directory is restored before the folder is deleted, so later tests resolve
            // relative paths as before.
            Directory.SetCurrentDirectory(before);
            Directory.Delete(folder, true);
        }
    }
}
