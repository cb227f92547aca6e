/*
 * Each test plays one job of the game end to end through Play, which boots the program on a data
 * folder (a fresh temporary one unless given), feeds it typed commands such as "click", "tap",
 * "back" and "wait", and reads the result off the scene and the shared log. Most tests chain
 * Play's helpers in a set order: ToMainMenu or FinishTutorial, then StartGame, then ClearLevel or
 * Mistake, since each helper expects the screen the one before it left. Steam, store and analytics
 * effects are checked through log lines and the SteamHost and StoreHost holders, and the using
 * declaration makes Play's Dispose fail the test on any script exception not counted in
 * ExpectedExceptions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Facepunch.Steamworks;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>One short test a job of ../shared/jobs.md, through the player's scenes.</summary>
    public class JobTests
    {
        [Fact]
        public void Boot_CreatesGlobalsPlaysTheBootTrackFadesBothLogosAndOpensTheMainMenu()
        {
            using var play = new Play();
            play.Do("wait 0.5");
            // The boot scene must already have created the Globals object with its audio,
            // achievement and back-button components before the menu loads.
            GameObject globals = Find("Globals");
            Assert.NotNull(globals.GetComponent<SharedData>().AudioObject);
            Assert.NotNull(globals.GetComponent<AchievementManager>());
            Assert.NotNull(globals.GetComponent<ExternalBackButtonMonitor>());
            Assert.True(Sprite("Logo 1 Art").color.a > 0);
            play.Do("wait 2.5");
            // Find returns null once an object is gone, so this shows the first logo was removed
            // within three seconds of boot, before the second one is checked at 3.5 seconds.
            Assert.Null(Find("Logo 1"));
            play.Do("wait 0.5");
            Assert.True(Sprite("Logo 2 Art").color.a > 0);
            play.ToMainMenu();
            Assert.Equal("Standard", Text("Standard"));
            // The log keeps events in order, so this pins the boot sequence: the splash scene,
            // then the first track, then the menu, with no other scene or sound line in between.
            Assert.Equal(new[] { "scene: Splashes", "sound: CygnusLoop1", "scene: MainMenu" },
                play.Log.Where(l => l.StartsWith("scene:") || l.StartsWith("sound:")));
        }

        [Fact]
        public void MainMenu_FadesPagesKeepsTheBackStackAndLocksModesUntilTheTutorial()
        {
            using var play = new Play();
            play.ToMainMenu();
            // On a fresh data folder the tutorial has not been done, so the two later modes start
            // locked; on the default desktop platform Exit is shown and Support Us is not.
            Assert.False(Interactable("Speed"));
            Assert.False(Interactable("Chaos"));
            Assert.True(Shown("Exit"));
            Assert.False(Shown("Support Us"));
            play.Do("click Options", "wait 0.1");
            // A tenth of a second into the page change the Options label is part-faded, so its
            // alpha lies strictly between clear and opaque.
            Assert.InRange(Find("Options").GetComponent<UnityEngine.UI.Text>().color.a, 0.01f, 0.99f);
            // The back command and the Back button each pop one page: Colors back to Options, then
            // Options back to the main menu.
            play.Do("wait 0.5", "click Colors", "wait 0.6", "back", "wait 0.6");
            Assert.True(Shown("Reset Scores"));
            play.Do("click Back", "wait 0.6");
            Assert.True(Shown("Standard"));
            play.Do("click Exit");
            Assert.True(play.Said("quit"));
        }

        [Fact]
        public void Tutorial_RunsItsPagesForgivesAMistakeAndUnlocksTheModes()
        {
            using var play = new Play();
            // With no tutorial done, starting Standard on Normal opens the tutorial pages instead
            // of level 1, and each click on Bottom Of Screen moves on one page.
            play.ToMainMenu().StartGame("Standard", "Normal");
            Assert.NotNull(Text("Tutorial 1"));
            play.Do("click Bottom Of Screen");
            Assert.NotNull(Text("Tutorial 2"));
            play.Do("click Bottom Of Screen", "wait 0.1");
            // A wrong press on page 3 is forgiven: a second later all three hearts are still fully
            // opaque.
            play.Mistake();
            Assert.NotNull(Text("Tutorial 3"));
            play.Do("wait 1");
            Assert.All(new[] { "Heart 1", "Heart 2", "Heart 3" }, h => Assert.Equal(1f, Sprite(h).color.a));
            play.Do("click Bottom Of Screen", "wait 0.1");
            // Pressing every asked-for item clears the tutorial level, and leaving through Pause
            // and Exit must then find Speed and Chaos unlocked.
            foreach (string item in ReadGrid().correct) play.Do("click " + item);
            Assert.Equal("Level Complete", Text("Level"));
            play.Do("click Pause", "click Exit", "wait 1.5");
            Assert.True(Interactable("Speed"));
            Assert.True(Interactable("Chaos"));
        }

        [Fact]
        public void StandardGame_ScoresLosesLivesRunsOutOfTimeAndStoresTheScore()
        {
            using var play = new Play();
            // Expert gives 45 seconds for level 1, and its ten asked-for items at 10 points each
            // make the score 100.
            play.FinishTutorial().StartGame("Standard", "Expert");
            Assert.Equal("Level 1", Text("Level"));
            Assert.Equal("Time Limit: 45 seconds", Text("Time Limit"));
            var grid = play.ClearLevel();
            Assert.Equal(10, grid.correct.Count);
            Assert.Equal("100", Text("Score"));
            Assert.Equal("Level Complete", Text("Level"));
            // The level message goes Level Complete, then Time Bonus about 1.6 seconds later, then
            // Level 2 after another 1.6; the quick clear adds a bonus that puts the score between
            // 190 and 200.
            play.Do("wait 1.6");
            Assert.Equal("Time Bonus", Text("Level"));
            play.Do("wait 1.6");
            Assert.Equal("Level 2", Text("Level"));
            int score = int.Parse(Text("Score"));
            Assert.InRange(score, 190, 200);
            // A neutral press plays the Neutral sound and leaves the score as it was.
            play.Do("tap", "wait 0.1").Do("click " + ReadGrid().neutral[0]);
            Assert.True(play.Said("sound: Neutral"));
            Assert.Equal(score.ToString(), Text("Score"));
            // A wrong press shows Woops!, and after the message a tap restarts the same level
            // rather than moving on.
            play.Mistake();
            Assert.Equal("Woops!", Text("Level"));
            play.Do("wait 2.1", "tap", "wait 0.1");
            Assert.Equal("Level 2", Text("Level"));
            // Waiting 46 seconds outlasts the 45-second limit and costs the second life; the third
            // wrong press after it ends the game.
            play.Do("tap", "wait 46");
            Assert.Equal("Out Of Time", Text("Level"));
            play.Do("wait 2.1", "tap", "tap", "wait 0.1");
            play.Mistake();
            play.Do("wait 2.1", "tap");
            Assert.Equal("Game Over", Text("Level"));
            play.Do("tap", "wait 1", "click Scores", "wait 0.6");
            // The Scores page shows the stored score with group separators and opens with the
            // skill just played switched on.
            Assert.Equal(score.ToString("N0"), Text("Score 1"));
            Assert.True(On("Skill Expert"));
        }

        [Fact]
        public void SpeedGame_UsesTheSpeedTimeTable()
        {
            using var play = new Play();
            play.FinishTutorial().StartGame("Speed", "Advanced");
            // Speed on Advanced gives 8 seconds at level 1 and still at level 2, and waiting 8.1
            // seconds runs the level out.
            Assert.Equal("Time Limit: 8 seconds", Text("Time Limit"));
            play.ClearLevel();
            // 3.2 seconds covers both 1.6-second messages that follow a clear.
            play.Do("wait 3.2");
            Assert.Equal("Level 2", Text("Level"));
            Assert.Equal("Time Limit: 8 seconds", Text("Time Limit"));
            play.Do("tap", "wait 8.1");
            Assert.Equal("Out Of Time", Text("Level"));
        }

        [Fact]
        public void ChaosGame_RunsFifteenLevelsWithTheMultiplierAndTheLifeBonus()
        {
            using var play = new Play();
            play.FinishTutorial().StartGame("Chaos");
            // The first Chaos game shows its own tutorial page and has no timer ring.
            Assert.NotNull(Text("Tutorial 4"));
            Assert.Null(Sprite("Timer Ring"));
            play.Do("click Bottom Of Screen", "wait 0.1");
            for (int level = 1; level <= 15; level++)
            {
                // From level 2 on, each level waits for a tap on its message; level 1 starts once
                // the tutorial page is dismissed.
                if (level > 1) play.Do("tap", "wait 0.1");
                foreach (string item in ReadGrid().correct) play.Do("click " + item);
                if (level == 1)
                {
                    // Ten correct presses in a row within level 1 raise the multiplier shown to
                    // x10 with its sound.
                    Assert.Equal("x10", Text("Multiplier 10"));
                    Assert.True(play.Said("sound: Bank1 Multiplier10"));
                }
                play.Do("wait 2.6");
            }
            // After level 15 the game completes at 8,250; the later jump to 11,250 fits a bonus of
            // 1,000 for each of the three lives kept.
            Assert.Equal("Game Complete!", Text("Level"));
            Assert.Equal("8,250", Text("Score"));
            play.Do("wait 6.2");
            Assert.Equal("11,250", Text("Score"));
            play.Do("wait 2");
            Assert.Equal("Game Over", Text("Level"));
            // The Chaos tutorial page shows only once: a second Chaos game goes straight to Level
            // 1.
            play.Do("tap", "wait 1").StartGame("Chaos");
            Assert.Null(Text("Tutorial 4"));
            Assert.Equal("Level 1", Text("Level"));
        }

        [Fact]
        public void Pause_StopsTheTimerResumesAndOnSteamDisablesAccomplishmentsWhenUnsafe()
        {
            using var play = new Play();
            // Pausing one second into a Standard Normal level shows a warning, and the timer's
            // remaining time is exactly the same after two paused seconds.
            play.FinishTutorial().StartGame("Standard", "Normal").Do("tap", "wait 1", "click Pause");
            Assert.True(Shown("Resume"));
            Assert.NotNull(Text("Pause Warning"));
            float left = Find("Timer").GetComponent<Timer>().GetRemainingTime();
            play.Do("wait 2");
            Assert.Equal(left, Find("Timer").GetComponent<Timer>().GetRemainingTime());
            play.Do("click Resume", "wait 0.5");
            Assert.False(Shown("Pause Menu"));
            // The back command opens the pause menu during play, and after a second back and a
            // loss of focus it is still showing.
            play.Do("back");
            Assert.True(Shown("Pause Menu"));
            play.Do("back", "focus off");
            Assert.True(Shown("Pause Menu"));
            play.Do("click Resume");
            play.Mistake();
            // After that pause the mistake sends no Steam stat, matching the warning shown on
            // pausing.
            Assert.DoesNotContain(play.Log, l => l.StartsWith("steam: stat"));
            play.Do("wait 2.1", "tap", "tap", "wait 0.1", "click Pause", "click Exit", "wait 0.1");
            // Exit from the pause menu loads the main menu scene.
            Assert.Equal("MainMenu", Headless.Engine.ActiveScene);
        }

        [Fact]
        public void Scores_ShowTheTopFiveThePreviousScoreAndTheGlobalBoards()
        {
            using var play = new Play();
            // One correct press worth 10 points, then three mistakes, ends the game with a score
            // of 10.
            play.FinishTutorial().StartGame("Standard", "Normal").Do("tap", "wait 0.1").Do("click " + ReadGrid().correct[0]);
            for (int i = 0; i < 3; i++) { play.Mistake(); play.Do("wait 2.1", "tap", "tap", "wait 0.1"); }
            play.Do("tap", "wait 1", "click Scores", "wait 0.6");
            Assert.Equal("10", Text("Score 1"));
            // The newest entry is drawn in cyan, Color(0, 1, 1), and the Previous Score line
            // repeats it; a skill with no scores leaves both empty.
            Assert.Equal(new Color(0, 1, 1), Find("Score 1").GetComponent<UnityEngine.UI.Text>().color);
            Assert.Equal("Previous: 10", Text("Previous Score"));
            play.Do("click Skill Advanced");
            Assert.Equal("Previous:", Text("Previous Score"));
            Assert.Equal("", Text("Score 1"));
            play.Do("click Mode Chaos");
            // Choosing Chaos switches every skill toggle off and makes them non-interactable.
            Assert.False(On("Skill Normal") || On("Skill Advanced") || On("Skill Expert"));
            Assert.False(Find("Skill Normal").GetComponent<UnityEngine.UI.Toggle>().interactable);
            play.Do("click Global Scores");
            // Global Scores opens the Steam overlay on a leaderboard page.
            Assert.True(play.Said("steam: overlay https://steamcommunity.com//stats/0/leaderboards/2189477"));
        }

        [Fact]
        public void Options_SaveTheVolumesOnLeavingAndResetThroughPopups()
        {
            using var play = new Play();
            // Slider changes reach the Globals audio source at once, before the page is left.
            play.FinishTutorial().Do("click Options", "wait 0.6", "slide Music Volume 0.2", "slide Effects Volume 0.3");
            Assert.Equal(0.2f, Find("Globals").GetComponent<AudioSource>().volume);
            // The Reset Tutorials popup, once confirmed, locks Speed again.
            play.Do("click Reset Tutorials");
            Assert.Equal("Reset Tutorials?", Text("Message"));
            play.Do("click Confirm", "click Back", "wait 0.6");
            Assert.False(Interactable("Speed"));
            // A restart on the same data folder shows both volumes were saved when the page was
            // left.
            play.Start();
            play.ToMainMenu().Do("click Options", "wait 0.6");
            Assert.Equal(0.2f, Find("Music Volume").GetComponent<UnityEngine.UI.Slider>().value);
            Assert.Equal(0.3f, Find("Effects Volume").GetComponent<UnityEngine.UI.Slider>().value);
        }

        [Fact]
        public void ColourPicker_SavesSixColoursThatTheGameUses()
        {
            using var play = new Play();
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Colors", "wait 0.6");
            // Save stays disabled until six colours are picked.
            Assert.False(Interactable("Save"));
            int[] picks = { 7, 8, 9, 10, 11, 12 };
            foreach (int pick in picks) play.Do("click Color " + pick);
            Assert.True(Interactable("Save"));
            List<Color> chosen = picks.Select(p => Sprite("Color " + p).color).ToList();
            // The tutorial was not done, so two page clicks lead to the tutorial grid, whose 25
            // items must all wear saved colours.
            play.Do("click Save", "wait 0.6", "click Back", "wait 0.6").StartGame("Standard", "Normal").Do("click Bottom Of Screen", "click Bottom Of Screen", "wait 0.1");
            for (int i = 0; i < 25; i++) Assert.Contains(Sprite("Item " + i).color, chosen);
        }

        [Fact]
        public void TrackSelect_KeepsOneTrackOnSavesOnBackAndChangesThePlayingTrack()
        {
            using var play = new Play();
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Edit Tracks", "wait 0.6");
            // Clicking all four tracks ends with Track 4 still on and the Neutral sound as the
            // last sound logged.
            play.Do("click Track 1", "click Track 2", "click Track 3", "click Track 4");
            Assert.True(On("Track 4"));
            Assert.Equal("sound: Neutral", play.Log.Last(l => l.StartsWith("sound:")));
            play.Do("click Composer Link");
            Assert.True(play.Said("url: http://music-studio.example"));
            // Back saves the selection and starts Track 4's loop; after a restart Track 1 is off
            // and Track 4 on.
            play.Do("click Back");
            Assert.True(play.Said("sound: CygnusLoop4"));
            play.Start();
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Edit Tracks", "wait 0.6");
            Assert.False(On("Track 1"));
            Assert.True(On("Track 4"));
        }

        [Fact]
        public void Credits_ShowTheVersionTheComposerLinkAndPrivacyOnMobile()
        {
            using var play = new Play();
            play.ToMainMenu().Do("click Credits", "wait 0.6");
            Assert.Equal("V1.5.6", Text("Version"));
            Assert.False(Shown("Privacy"));
            play.Do("click Composer Link");
            Assert.True(play.Said("url: http://composer.example"));
            // The same data run again on Android adds the Privacy entry that the desktop build
            // hides.
            play.Start(RuntimePlatform.Android);
            play.ToMainMenu().Do("click Credits", "wait 0.6");
            Assert.True(Shown("Privacy"));
        }

        [Fact]
        public void SupportUs_ShowsPricesAndTheStoreAnswersUnpaid()
        {
            using var play = new Play(RuntimePlatform.Android);
            play.ToMainMenu().Do("click Support Us", "wait 0.6");
            Assert.Equal("$5.99", Text("Tier 6 Price"));
            Assert.True(Shown("Restore Note"));
            // The store answers the first purchase as unpaid, so the tier toggle stays off;
            // ApproveNextPurchase lets the next one go through.
            play.Do("click Tier 6");
            Assert.Equal("Purchase incomplete", Text("Message"));
            play.Do("click Confirm");
            Assert.False(On("Tier 6"));
            StoreHost.ApproveNextPurchase();
            play.Do("click Tier 10", "wait 0.1");
            Assert.Equal("Thanks very much for your support!", Text("Message"));
            play.Do("click Confirm");
            Assert.True(On("Tier 10"));
            // Clicking a tier already bought only shows a message.
            play.Do("click Tier 10");
            Assert.Equal("You've already bought that level!\nThanks!", Text("Message"));
        }

        [Fact]
        public void Music_RotatesTheBootTrackAndMovesOnAfterTheCooldown()
        {
            using var play = new Play();
            play.ToMainMenu();
            // A second boot plays the next track in the rotation.
            play.Start();
            play.Do("wait 0.1");
            Assert.True(play.Said("sound: CygnusLoop2"));
            // The track moves on only after its length plus about a minute: not yet 59.1 seconds
            // past its length, but by 61.1.
            play.Do("wait " + (Player.Scenes.MusicLength + 59));
            Assert.False(play.Said("sound: CygnusLoop3"));
            play.Do("wait 2");
            Assert.True(play.Said("sound: CygnusLoop3"));
        }

        [Fact]
        public void SavedData_SurvivesARestartAndTakesInAnOlderInstallsFiles()
        {
            // Builds a data folder by hand in the older binary format, using reflection to fill
            // the private saved-settings type with its defaults plus a done tutorial and a 0.4
            // music volume.
            string data = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            System.Type savedType = typeof(SharedData).GetNestedType("SavedData", BindingFlags.NonPublic);
            object saved = System.Activator.CreateInstance(savedType);
            savedType.GetMethod("SetDefaults").Invoke(saved, null);
            savedType.GetField("m_didTutorial").SetValue(saved, true);
            savedType.GetField("m_musicVolume").SetValue(saved, 0.4f);
#pragma warning disable SYSLIB0011
            using (FileStream file = File.Create(Path.Combine(data, "Settings.dat"))) new BinaryFormatter().Serialize(file, saved);
            // The colour table file maps the six game colours to raw colours 14 to 19.
            using (FileStream file = File.Create(Path.Combine(data, "ColorTable.dat"))) new BinaryFormatter().Serialize(file, new List<int> { 14, 15, 16, 17, 18, 19 });
#pragma warning restore SYSLIB0011
            using var play = new Play(data: data);
            play.ToMainMenu();
            // On boot the old settings file is taken in and deleted, and its tutorial flag unlocks
            // Speed.
            Assert.False(File.Exists(Path.Combine(data, "Settings.dat")));
            Assert.True(Interactable("Speed"));
            play.Start();
            play.ToMainMenu().StartGame("Standard", "Normal").Do("tap", "wait 0.1");
            // After a restart the grid uses only raw colours 14 to 19 and the music volume is
            // still 0.4, so the taken-in data was stored again.
            List<Color> table = Enumerable.Range(14, 6).Select(i => Find("Globals").GetComponent<SharedData>().GetRawColor(i)).ToList();
            for (int i = 0; i < 25; i++) Assert.Contains(Sprite("Item " + i).color, table);
            Assert.Equal(0.4f, Find("Globals").GetComponent<AudioSource>().volume);
            // An unreadable settings file falls back to the defaults, whose music volume is 0.65.
            File.WriteAllText(Path.Combine(data, "Settings.dat"), "not a settings file");
            play.Start();
            play.ToMainMenu();
            Assert.Equal(0.65f, Find("Globals").GetComponent<AudioSource>().volume);
        }

        [Fact]
        public void Steam_TakesAchievementsStatsAndLeaderboardScores()
        {
            using var play = new Play();
            play.FinishTutorial();
            // Finishing the tutorial awards its achievement, and by then the leaderboards are
            // ready for scores.
            Assert.Contains("ACH_ThatWasEasy", SteamHost.Achievements);
            Assert.True(Find("Globals").GetComponent<SteamworksManager>().LeaderboardsReady);
            play.StartGame("Speed", "Normal").Do("tap", "wait 0.1").Do("click " + ReadGrid().correct[0]);
            play.Mistake();
            // Each mistake adds one to the mistakes stat; after the third the game ends and the
            // score of 10 reaches the Speed-Normal board.
            Assert.Equal(1, SteamHost.Stats["Stat_Mistakes"]);
            play.Do("wait 2.1", "tap", "tap", "wait 0.1");
            play.Mistake();
            play.Do("wait 2.1", "tap", "tap", "wait 0.1");
            play.Mistake();
            play.Do("wait 2.1", "tap", "tap", "wait 0.2");
            Assert.Equal(new List<int> { 10 }, SteamHost.Boards["Speed-Normal"]);
            Assert.True(play.Said("log: AddScoreSuccess: 10"));
        }

        [Fact]
        public void Analytics_SendsTutorialPagesTheFinishedGameAndCompletedChaos()
        {
            using var play = new Play();
            play.ToMainMenu().StartGame("Standard", "Normal").Do("click Bottom Of Screen", "click Bottom Of Screen", "wait 0.1");
            play.Mistake();
            // The tutorial sends one event per page, including page 3 reached after the forgiven
            // mistake, and another on completion.
            foreach (string page in new[] { "Page 1", "Page 2", "Page 3" }) Assert.True(play.Said("analytics: tutorial {page=" + page + "}"));
            play.Do("click Bottom Of Screen", "wait 0.1");
            foreach (string item in ReadGrid().correct) play.Do("click " + item);
            Assert.True(play.Said("analytics: tutorial {page=Completed}"));
            // The next level is then lost through three mistakes, and the finished-game event
            // names mode and skill and reports level 2.
            play.Do("wait 3.2", "tap", "wait 0.1");
            for (int i = 0; i < 3; i++) { play.Mistake(); play.Do("wait 2.1", "tap", "tap", "wait 0.1"); }
            Assert.Contains(play.Log, l => l.StartsWith("analytics: playedGame_Standard_Normal {level=2, score="));
        }
    }
}
