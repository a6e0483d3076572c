/*
 * Plays the engine's part for a text version of the game. Build clears any earlier scene and wires
 * a new one, returning the MainController that every other method reads, so it must run first. Run
 * steps frames at 30 a second. Command turns one typed line into a button message, a tile tap, a
 * released Escape key or a wait, and then runs frames. Print writes the labels, the visible panels
 * and the board. Command and Run both stop on the engine's quit flag, which set by
 * Application.Quit ends the input loop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part for the game: builds the scene that Unity would load, runs its frames and
/// turns a player's typed commands into the taps that NGUI would pass on.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Maps each typed button word to the MainController method that the matching button calls;
    /// each word is accepted only with no arguments.
    /// </summary>
    static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
    {
        { "start", "OnStartGameClicked" }, { "hint", "Btn_Hint_Item_Click" }, { "pause", "PauseGame" },
        { "resume", "Resume" }, { "music", "MusicOnOff" }, { "next", "Btn_Next_Level" }, { "replay", "Btn_RePlay" },
        { "video", "Btn_Watch_video_Click" }, { "leaderboard", "Btn_Leaderboard_Click" }, { "rate", "Btn_Rate_App" },
    };

    /// <summary>Starts a new scene with the objects and inspector values of the game's scene.</summary>
    public static MainController Build()
    {
        // Drops the scripts, coroutines and tweens of any earlier Build and resets timeScale and
        // quit, so only this scene's objects get frames.
        EngineHost.NewScene();
        GameSetting setting = ScriptableObject.CreateInstance<GameSetting>();
        // Switches on the AdMob, StartApp and Unity Ads switches that AdsManager checks before it
        // shows an ad.
        setting.isAdmobEnabled = setting.isStartAppAdsEnable = setting.isUnityAdsEnabled = true;
        Part<AdsManager>("AdsManager").setting = setting;
        SoundManager sounds = Part<SoundManager>("SoundManager");
        sounds.sound = sounds.gameObject.AddComponent<AudioSource>();
        sounds.music = sounds.gameObject.AddComponent<AudioSource>();
        sounds.musicClips = Clips("music", 7);
        sounds.soundClips = Clips("sound", 6);
        Part<LDManager>("LDManager").leaderboardID = "matchgame.highscore";
        // PUT_LOG sends its events to this address, which the WEBGAME_URL environment variable can
        // replace.
        Part<API_WebGame>("API_WebGame").url = Environment.GetEnvironmentVariable("WEBGAME_URL") ?? "http://localhost:8080/log";
        Part<StartAppBackPlugin>("StartAppBackPlugin");

        // AddComponent calls Awake at once, before the fields below are set; Start waits for the
        // first frame, when all the wiring is in place.
        MainController game = Part<MainController>("MainController");
        game.lbl_score_next_level = Part<UILabel>("lbl_score_next_level");
        game.lbl_score_gameover = Part<UILabel>("lbl_score_gameover");
        game.lbl_count_hint = Part<UILabel>("lbl_count_hint");
        game.lbl_Score = Part<UILabel>("lbl_Score");
        game.lbl_Score.text = "0";
        game.lbl_Level = Part<UILabel>("lbl_Level");
        game.lbl_Life = Part<UILabel>("lbl_Life");
        game.lbl_start = Part<UILabel>("lbl_start");
        game.lbl_SecCounting = Part<UILabel>("lbl_SecCounting");
        game.spr_FGTimer = Part<UITexture>("spr_FGTimer");
        game.StartGameBoard = new GameObject("StartGameBoard");
        // Panels start inactive, so Print shows none of them until the game activates one.
        game.UI_NextLevel = Panel("UI_NextLevel");
        game.UI_GameOver = Panel("UI_GameOver");
        game.UI_Pausegame = Panel("UI_Pausegame");
        game.Btn_RewardVideo = new GameObject("Btn_RewardVideo");
        game.music_on = new GameObject("music_on");
        game.music_off = new GameObject("music_off");
        game.animalParent = new GameObject("animalParent").transform;
        game.wayParent = new GameObject("wayParent").transform;

        // Prefab for the tiles; Instantiate copies it with its sprite children and points each
        // copy's spr_ fields at that copy's own sprites.
        GameObject icon = new GameObject("pfb_AnimalIcon");
        AnimalItemController item = icon.AddComponent<AnimalItemController>();
        // Only the animal sprite starts enabled; Print marks a tile with "*" or "?" when the
        // selected or hint sprite is enabled.
        item.spr_Animal = Sprite(icon, "spr_Animal", true);
        item.spr_Selected = Sprite(icon, "spr_Selected", false);
        item.spr_Hint = Sprite(icon, "spr_Hint", false);
        game.pfb_AnimalIcon = icon;
        // Makes one object for each WAY_LINE value below COUNT, ten in all, each named after its
        // value, so pfb_ListWay[(int)kind] is the piece of that kind.
        game.pfb_ListWay = Enumerable.Range(0, (int)WAY_LINE.COUNT).Select(i => new GameObject(((WAY_LINE)i).ToString())).ToArray();
        game.sprAnimalName = Enumerable.Range(0, 18).Select(i => "animal " + i).ToArray();
        game.list_icon_item = Enumerable.Range(1, 18).ToList();
        return game;
    }

    /// <summary>
    /// Creates a new object named after the part with that one component; for a script, Awake has
    /// already run when this returns.
    /// </summary>
    static T Part<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();

    static GameObject Panel(string name)
    {
        GameObject panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Names the clips by kind and index, for example Clips("sound", 6) gives "sound 0" to "sound
    /// 5", which AudioSource prints when it plays.
    /// </summary>
    static AudioClip[] Clips(string kind, int count) => Enumerable.Range(0, count).Select(i => new AudioClip { name = kind + " " + i }).ToArray();

    static UISprite Sprite(GameObject icon, string name, bool enabled)
    {
        // The sprite is a child of the icon, so copying the icon copies it too.
        UISprite sprite = Part<UISprite>(name);
        sprite.transform.parent = icon.transform;
        sprite.enabled = enabled;
        return sprite;
    }

    /// <summary>Runs the given seconds of frames at 30 a second, the keys released in the first.</summary>
    public static void Run(float seconds, params KeyCode[] released)
    {
        // Runs seconds times 30 frames, rounded up; for example 0.5 gives 15. Zero or a negative
        // length runs no frame and drops the keys. The keys are released only in the first frame,
        // so GetKeyUp sees them once.
        for (int frame = 0; frame < seconds * 30 && !EngineHost.quit; frame++)
            EngineHost.Frame(1f / 30, frame == 0 ? released : new KeyCode[0]);
    }

    /// <summary>
    /// Enumerates a snapshot of animalParent's children; a child without an AnimalItemController
    /// gives null.
    /// </summary>
    public static IEnumerable<AnimalItemController> Tiles(MainController game) =>
        game.animalParent.Cast<Transform>().Select(tile => tile.gameObject.GetComponent<AnimalItemController>());

    /// <summary>Does what the player's command asks, then runs half a second; false once the game ends.</summary>
    public static bool Command(MainController game, string line)
    {
        // Empty entries are dropped, so extra spaces are allowed, and an empty line ends up as an
        // unknown command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        float seconds = 0.5f;
        KeyCode[] released = new KeyCode[0];
        // Returns at once, without running any frame.
        if (command == "quit")
            return false;
        // SendMessage finds the method by name whatever its access, so private handlers are
        // reached too.
        if (buttons.TryGetValue(command, out string method) && words.Length == 1)
            game.gameObject.SendMessage(method);
        else if (command == "tap" && words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
        {
            AnimalItemController tile = Tiles(game).FirstOrDefault(t => t.xPos == x && t.yPos == y);
            if (tile == null)
            {
                // No frames run and true keeps the input loop going.
                Console.WriteLine("No tile at " + x + " " + y);
                return true;
            }
            tile.gameObject.SendMessage("OnClick");
        }
        else if (command == "back" && words.Length == 1)
            released = new[] { KeyCode.Escape };
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { }
        else if (command == "gencode" && words.Length == 1)
        {
            // Creates Assets/Resources under the working folder, which is Application.dataPath,
            // before GenCodeStartApp is called.
            Directory.CreateDirectory(Application.dataPath + "/Resources");
            AdsManager.instance.setting.GenCodeStartApp();
        }
        else
        {
            // Unknown commands and known words with the wrong number of arguments run no frames.
            Console.WriteLine("Unknown command: " + line);
            return true;
        }
        Run(seconds, released);
        // False if Application.Quit was called during these frames, which ends the input loop.
        return !EngineHost.quit;
    }

    /// <summary>Prints the labels, the panels that show and the board, a row a line.</summary>
    public static void Print(MainController game)
    {
        // The remaining time is truncated, so a fillAmount of 0.456 prints as 45%.
        Console.WriteLine("score " + game.lbl_Score.text + " | level " + game.lbl_Level.text + " | lives " + game.lbl_Life.text
            + " | hints " + game.lbl_count_hint.text + " | time left " + (int)(game.spr_FGTimer.fillAmount * 100) + "%");
        if (game.StartGameBoard.activeSelf)
            Console.WriteLine("[start board] type start");
        if (game.UI_NextLevel.activeSelf)
            Console.WriteLine("[level cleared] " + game.lbl_score_next_level.text + ", type next");
        if (game.UI_GameOver.activeSelf)
            Console.WriteLine("[game over] " + game.lbl_score_gameover.text + ", type replay");
        if (game.UI_Pausegame.activeSelf)
            Console.WriteLine("[paused] type resume");
        // The grid has one extra cell on each side, holding indexes 0 to xDim+1, but only 1 to
        // xDim and 1 to yDim are printed.
        string[,] cells = new string[game.xDim + 2, game.yDim + 2];
        foreach (AnimalItemController tile in Tiles(game))
            cells[tile.xPos, tile.yPos] = tile.animalType + (tile.spr_Selected.enabled ? "*" : tile.spr_Hint.enabled ? "?" : " ");
        Console.WriteLine("   " + string.Concat(Enumerable.Range(1, game.xDim).Select(x => (x + " ").PadLeft(4))));
        for (int y = 1; y <= game.yDim; y++)
            Console.WriteLine(y.ToString().PadLeft(2) + " " + string.Concat(Enumerable.Range(1, game.xDim).Select(x => (cells[x, y] ?? ". ").PadLeft(4))));
    }
}
