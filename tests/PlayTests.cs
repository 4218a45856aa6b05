/*
 * Plays the game through GameRun with scripted commands (tap, drag, key, wait, type) and checks
 * the screens it returns, its log and the saved PlayerPrefs.json. Screen k in S follows command k,
 * and S[0] comes before any command. Tutorial and Menu are played once, on first access to Value,
 * and every fact that reads them shares their screens. Adding or removing a command in those
 * arrays therefore shifts every later index that the facts read. Other facts start their own runs,
 * or reuse a DataPath so that a second run sees what the first one saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The play jobs played through the host as a player does. Runs that cover several jobs are played once
// and shared; the numbers typed were read from the screens the same commands print.
[Collection("game")]
public class PlayTests
{
    /// <summary>
    /// One finished run: its screens, its log, its data folder, and the prefs file as it was read
    /// just after play.
    /// </summary>
    sealed class Played
    {
        public List<Screen> S;
        public string Log, Prefs, DataPath;
    }

    static Played Play(GameRun run, params string[] commands)
    {
        var s = run.Play(commands);
        // Prefs is read only after Play returns, so it holds what the game saved by the end of the
        // run; File.ReadAllText throws if the game wrote no PlayerPrefs.json.
        return new Played { S = s, Log = run.Log, DataPath = run.DataPath, Prefs = File.ReadAllText(Path.Combine(run.DataPath, "PlayerPrefs.json")) };
    }

    // A new player: level list, the tutorial on level 1 to its end page, back to the list, level 1 again, Next to
    // level 2 and a few moves there, Refresh, Pre, then the replay of level 1 step by step (restarted by Refresh
    // after its first step) to its end page.
    static readonly Lazy<Played> Tutorial = new Lazy<Played>(() => Play(new GameRun(),
        "tap 2", "tap 4", "wait 1", "tap 25",                                                 // 1-4
        "drag 11 0 -250", "drag 7 250 0",                                                     // 5-6 refused
        "drag 7 0 250", "drag 6 0 250", "drag 9 0 250", "drag 5 0 250", "drag 5 250 0",      // 7-11
        "drag 1 250 0", "drag 1 0 -250",                                                      // 12-13 曹 leaves
        "tap 27", "key Escape", "tap 4", "tap 22",                                            // 14-17
        "drag 4 0 -250", "drag 4 250 0", "drag 5 0 250", "drag 1 250 0",                     // 18-21 level 2
        "tap 17", "tap 15", "tap 11",                                                         // 22-24
        "tap 18", "tap 16", "tap 18", "tap 18", "tap 18", "tap 18", "tap 18", "tap 18", "tap 18")); // 25-33

    // Sound and music off, Start, Escape back, Rate, Escape quits; then a second run: switches kept, sound on, Exit.
    static readonly Lazy<Played[]> Menu = new Lazy<Played[]>(() =>
    {
        // The first Menu run must finish before the second starts, because the second reads the
        // switches that the first saved in the same data folder.
        var first = Play(new GameRun(), "tap 10", "tap 13", "tap 2", "key Escape", "tap 6", "key Escape");
        return new[] { first, Play(new GameRun(first.DataPath), "tap 10", "tap 2", "key Escape", "tap 8") };
    });

    static string Steps(Screen s) { return s.Text("GameBox(Clone)/Step "); }
    /// <summary>
    /// Takes the number before the first ":Update 0:" in the log, so "3.25:Update 0:" gives 3.25.
    /// InvariantCulture keeps "." as the decimal point; with no match the group is empty and
    /// float.Parse throws.
    /// </summary>
    static float TimeOfLevelList(string log) { return float.Parse(Regex.Match(log, @"([\d.]+):Update 0:").Groups[1].Value, CultureInfo.InvariantCulture); }

    [Fact]
    public void Job01_BootLoadsBundlesAndWaitsForTheSplashOnlyInChinese()
    {
        var en = Tutorial.Value;
        // The bundle must be loaded earlier in the log than the jump to the Main scene.
        Assert.True(en.Log.IndexOf("Loaded avatar.v2") < en.Log.IndexOf("Jump to Main"));
        Assert.Equal("PageMenu", en.S[0].Page);
        // The log is passed as the failure message so a slow boot can be inspected.
        Assert.True(TimeOfLevelList(en.Log) < 3, en.Log);

        var run = new GameRun();
        // The language is set in the run's environment before Play, so the game starts in Chinese.
        run.Env["UNITY_SYSTEM_LANGUAGE"] = "ChineseSimplified";
        var zh = Play(run, "tap 2");
        Assert.Equal("PageMenu", zh.S[0].Page);
        // Main comes at least 3 s after Boot starts, then the host settles 1.2 s before the tap.
        Assert.True(TimeOfLevelList(zh.Log) >= 4.2f, zh.Log);
        Assert.Equal("第001关", zh.S[1].Text("LevelEntry(Clone)/Level"));
    }

    [Fact]
    public void Job02_MainStartsAnalyticsBannerAndTheMenu()
    {
        var p = Tutorial.Value;
        Assert.Equal("PageMenu", p.S[0].Page);
        Assert.True(p.S[0].Has("PageMenu/Start [button]"));
        Assert.Contains("Umeng.Analytics.StartWithAppKeyAndChannelId", p.Log);
        Assert.Contains("Start Request Cloud Atlas", p.Log);
        Assert.Contains("BannerView.Show", p.Log);
        Assert.Contains("\"open_count\": 1", p.Prefs);
        Assert.Equal("Level 001", p.S[1].Text("LevelEntry(Clone)/Level"));
    }

    [Fact]
    public void Job03_LevelListShowsEveryLevelWithBestAndLocks()
    {
        var s = Tutorial.Value.S;
        Assert.Equal("PageLevel", s[1].Page);
        // Each level entry's line carries its label in quotes; the regex keeps only the quoted
        // part.
        Assert.Equal(new[] { "Level 001", "Level 002", "Level 003" }, s[1].Lines.Where(l => l.Contains("LevelEntry(Clone)/Level ")).Select(l => Regex.Match(l, "\"(.*)\"").Groups[1].Value));
        Assert.True(s[1].Has("/Title \"入门\"") && s[1].Has("/Title \"横刀立马\"") && s[1].Has("/Title \"指挥若定\""));
        Assert.Equal("Best: 0", s[1].Text("LevelEntry(Clone)/Best"));
        // With no level passed yet, levels 2 and 3 are locked, which matches the two lock images
        // below.
        Assert.Equal(2, s[1].Lines.Count(l => l.Contains("LevelEntry(Clone) [button] [disabled]")));
        Assert.Equal(2, s[1].Lines.Count(l => l.Contains("/Image/Lock")));
        // Find gives the number that a tap command uses; 4 is the "tap 4" of the Tutorial run.
        Assert.Equal(4, s[1].Find("LevelEntry(Clone) [button] image"));
        Assert.Equal("PageMain", s[2].Page);
        Assert.Equal("入门", s[2].Text("GameModeUI/Title"));
    }

    [Fact]
    public void Job04_DragsMoveOneCellAndCountMergedSteps()
    {
        var s = Tutorial.Value.S;
        // Block 4 is at (1,1) on the fresh level 2 screen, before command 18 drags it.
        Assert.Equal(4, s[17].Block(1, 1));
        Assert.Equal(4, s[18].Block(1, 0));                       // 兵 down
        Assert.False(s[18].Has("[drag]", "(220, 220)"));
        Assert.Equal("Steps:1", Steps(s[18]));
        // A second drag of the block just moved adds no step.
        Assert.Equal(4, s[19].Block(2, 0));                       // the same 兵 on: merged
        Assert.Equal("Steps:1", Steps(s[19]));
        Assert.Equal(5, s[20].Block(1, 2));                       // 关 up is blocked
        Assert.Equal("Steps:1", Steps(s[20]));
        // Moving a different block starts a new step, so the count reaches 2.
        Assert.Equal(1, s[21].Block(1, 0));                       // another block
        Assert.Equal("Steps:2", Steps(s[21]));
    }

    [Fact]
    public void Job05_NextPreAndRefresh()
    {
        var s = Tutorial.Value.S;
        // S[16] is level 1 reopened after passing it, so Next is enabled.
        Assert.False(s[16].Has("Bottom/Next [button] [disabled]"));
        Assert.Equal("横刀立马", s[17].Text("GameModeUI/Title"));
        Assert.Equal("Steps:0", Steps(s[17]));
        Assert.False(s[17].Has("Bottom/Pre [button] [disabled]"));
        // Refresh (command 22) resets the count and puts block 4 back where it started.
        Assert.Equal("Steps:0", Steps(s[22]));                    // Refresh
        Assert.Equal(4, s[22].Block(1, 1));
        Assert.Equal(1, s[22].Block(0, 0));
        Assert.Equal("入门", s[23].Text("GameModeUI/Title"));    // Pre
        // Going back to level 1 shows 5 steps, the count from the earlier solve.
        Assert.Equal("Steps:5", Steps(s[23]));
    }

    [Fact]
    public void Job06_TutorialLetsOnlyItsMovesThroughAndPassesLevel1()
    {
        var s = Tutorial.Value.S;
        Assert.True(s[3].Has("Tutorial/ButtonOK [button]"));
        Assert.False(s[4].Has("Tutorial/ButtonOK"));
        // Command 5 drags block 11, which the tutorial does not point to, so it stays at (3,3).
        Assert.Equal(11, s[5].Block(3, 3));                       // 马 down: not the tutorial's block
        Assert.Equal(7, s[6].Block(2, 2));                        // its block, wrong direction
        Assert.Equal("Steps:0", Steps(s[6]));
        Assert.True(s[7].Has("[drag]", "(440, 660)") && !s[7].Has("[drag]", "(440, 440)"));
        Assert.Equal("Steps:1", Steps(s[7]));
        // Five drags counted as four steps: commands 10 and 11 both move block 5 and merge.
        Assert.Equal("Steps:4", Steps(s[11]));
        // Command 12 moves block 1 for step 5; command 13 moves it again, merges, and reaches the
        // end page with 5 steps.
        Assert.Equal(1, s[12].Block(1, 0));
        Assert.Equal("PageEnd", s[13].Page);
        Assert.Equal("Solved in <color=#FF0000FF>5</color> steps!", s[13].Text("PageEnd/Step"));
        Assert.True(s[13].Has("GameBox(Clone)/PassMask"));
        // Both the refused drags and the solve must run without any exception being logged.
        Assert.DoesNotContain("Exception", Tutorial.Value.Log);
    }

    [Fact]
    public void Job07_ProgressIsSavedAndRestoredOnTheNextRun()
    {
        var first = Tutorial.Value;
        var save = File.ReadAllText(Path.Combine(first.DataPath, "Cache", "1.txt"));
        Assert.Contains("\"bestReplayStr\": \"True\\n2,2,0\\n", save);
        Assert.Contains("\"UnlockLevel\": 1", first.Prefs);

        // A new run on the same data folder checks that the progress was saved.
        var s = Play(new GameRun(first.DataPath), "tap 2", "tap 4", "wait 1").S;
        Assert.Equal("Best: 5", s[1].Text("LevelEntry(Clone)/Best"));
        // Passing level 1 unlocks level 2, leaving one disabled entry and one lock.
        Assert.Equal(1, s[1].Lines.Count(l => l.Contains("LevelEntry(Clone) [button] [disabled]")));
        Assert.Equal(1, s[1].Lines.Count(l => l.Contains("/Image/Lock")));
        Assert.Equal("Steps:5", Steps(s[3]));
        Assert.True(s[3].Has("GameModeUI/ReplayButton [button]"));
        // A passed level opens without the tutorial's OK button or arrow.
        Assert.False(s[3].Has("Tutorial/ButtonOK") || s[3].Has("Arrow"));
    }

    [Fact]
    public void Job08_ReplayOfTheBestSolutionStepByStep()
    {
        var s = Tutorial.Value.S;
        Assert.True(s[16].Has("GameModeUI/ReplayButton [button]"));
        Assert.Equal("PageReplay", s[24].Page);
        Assert.Equal("入门", s[24].Text("ReplayModeUI/Title"));
        // The replay page opens at step 0, and its button reads Play until the first step.
        Assert.Equal("Steps:0", Steps(s[24]));
        Assert.Equal("Play", s[24].Text("PageReplay/Next/Text"));
        Assert.True(s[25].Has("Panel/Block(Clone) image:avatar_s_0 (440, 660)"));
        Assert.Equal("Steps:1", Steps(s[25]));
        Assert.Equal("Next", s[25].Text("PageReplay/Next/Text"));
        // Refresh (command 26) rewinds the replay, and the next tap replays the same first move
        // again.
        Assert.Equal("Steps:0", Steps(s[26])); // Refresh starts the replay over
        Assert.True(s[27].Has("Panel/Block(Clone) image:avatar_s_0 (440, 660)"));
        Assert.Equal("Steps:1", Steps(s[27]));
        Assert.Equal("PageReplay", s[32].Page);
        Assert.Equal("Steps:5", Steps(s[32]));
        // Later taps on Next play out the solution until the replay end page at S[33].
        Assert.Equal("PageReplayEnd", s[33].Page);
        Assert.Equal("Solved in <color=#FF0000>5</color> steps", s[33].Text("PageReplayEnd/Text"));
    }

    [Fact]
    public void Job09_PlayerNameRefusesSensitiveWordsAndBlankBecomesNoName()
    {
        // After the refused name the dialog is closed, an empty name is typed, and OK is tapped
        // again.
        var p = Play(new GameRun(), "tap 4", "type 14 my idiot name", "tap 15", "tap 21", "type 14", "tap 15", "wait 1");
        var s = p.S;
        Assert.Equal("PageInput", s[1].Page);
        Assert.Equal("PageDialog", s[3].Page);
        Assert.Equal("存在敏感词:idiot,请重新输入", s[3].Text("PageDialog/Text"));
        Assert.Equal("PageInput", s[4].Page);
        Assert.Equal("PageRank", s[6].Page);
        Assert.Equal("PageRank", s[7].Page);
        // A blank name is stored as 无名.
        Assert.Contains("\"user_name\": \"无名\"", p.Prefs);
        Assert.DoesNotContain("Exception", p.Log);
    }

    [Fact]
    public void Job12_SoundAndMusicSwitchesAreKeptAndGateEffects()
    {
        var m = Menu.Value;
        Assert.True(m[0].S[1].Has("Sound/Forbidden"));
        Assert.True(m[0].S[2].Has("Music/Forbidden"));
        Assert.Contains("\"sound_on\": 0", m[0].Prefs);
        Assert.Contains("\"music_on\": 0", m[0].Prefs);
        // The log is split at the move from the menu to the level list; sound was turned off
        // before that move.
        var at = m[0].Log.IndexOf("PageMenu ==> PageLevel");
        // The menu taps made before the sound switch was turned off still played sounds.
        Assert.Contains("PlayOneShot", m[0].Log.Substring(0, at));    // the menu's sound while still on
        Assert.DoesNotContain("PlayOneShot", m[0].Log.Substring(at));

        // The second run opens with both switches off, as the first run saved them.
        Assert.True(m[1].S[0].Has("Sound/Forbidden") && m[1].S[0].Has("Music/Forbidden"));
        at = m[1].Log.IndexOf("PageMenu ==> PageLevel");
        Assert.DoesNotContain("PlayOneShot", m[1].Log.Substring(0, at));
        // Sound is turned back on by tap 10, so opening the level page plays its sound.
        Assert.Contains("PlayOneShot: open_page", m[1].Log.Substring(at));
        Assert.Contains("\"sound_on\": 1", m[1].Prefs);
    }

    [Fact]
    public void Job13_MenuRateExitAndEscape()
    {
        var m = Menu.Value;
        Assert.Equal("PageLevel", m[0].S[3].Page);
        Assert.Equal("PageMenu", m[0].S[4].Page);                     // Escape goes back one page
        Assert.Contains("Application.OpenURL: market://details?id=", m[0].Log);
        // Escape on the menu ends the run, and the screen after it holds only "quit".
        Assert.Equal(new[] { "quit" }, m[0].S[6].Lines);              // Escape on the menu quits
        Assert.Equal(new[] { "quit" }, m[1].S[4].Lines);              // Exit
        Assert.Contains("Application.Quit", m[1].Log);
    }
}
