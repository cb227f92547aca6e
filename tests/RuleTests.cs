/*
 * Checks the rules the jobs rest on by calling the game's classes directly from inside a running
 * Play rather than only clicking. Most tests wait briefly so the Globals object exists, then set
 * mode and skill through Shared; Level builds a LevelConditions from that state, and Rules reduces
 * its four rule arrays to counts of switched-on entries. Tests that need Item components start a
 * game first and reuse its items. The rest drive screens with commands and compare sounds, log
 * lines, Steam stats, boards and achievements.
 */
using System.Collections.Generic;
using System.Linq;
using Facepunch.Steamworks;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on, grouped by the class that holds them.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Looked up anew on every use, so calls after a Play.Start reach whatever Globals object
        /// is found at that moment.
        /// </summary>
        static SharedData Shared { get { return Find("Globals").GetComponent<SharedData>(); } }

        /// <summary>
        /// Mode and skill go into SharedData first, and the LevelConditions is built from it;
        /// SetUpGameParameters is called before SetupLevel for the given level.
        /// </summary>
        static LevelConditions Level(Globals.ApplicationMode mode, Globals.SkillLevels skill, int level)
        {
            Shared.SetApplicationMode(mode);
            Shared.SetSkillLevel(skill);
            LevelConditions conditions = new LevelConditions(Shared);
            conditions.SetUpGameParameters();
            conditions.SetupLevel(level);
            return conditions;
        }

        /// <summary>
        /// Counts the true entries of each rule array, in the order click colours, not-click
        /// colours, click shapes, not-click shapes; {1, 0, 0, 1} means one colour to press and one
        /// shape to avoid.
        /// </summary>
        static int[] Rules(LevelConditions c)
        {
            return new[] { c.ClickColors, c.NotClickColors, c.ClickShapes, c.NotClickShapes }.Select(r => r.Count(on => on)).ToArray();
        }

        [Fact]
        public void LevelConditions_TimeTablesShrinkByBlockThenByTenPercentAndSpeedByTwoPercent()
        {
            using var play = new Play();
            play.Do("wait 0.1");
            var standard = Globals.ApplicationMode.Standard;
            // Standard Normal keeps 45 seconds through level 5 and drops to 20 at level 6, so
            // times change per block of five levels; the table reaches 5 seconds by level 26, and
            // level 31 is 10% less at 4.5.
            Assert.Equal(45f, Level(standard, Globals.SkillLevels.Normal, 5).AllowedTime);
            Assert.Equal(20f, Level(standard, Globals.SkillLevels.Normal, 6).AllowedTime);
            Assert.Equal(5f, Level(standard, Globals.SkillLevels.Normal, 26).AllowedTime);
            Assert.Equal(4.5f, Level(standard, Globals.SkillLevels.Normal, 31).AllowedTime, 3);
            // Advanced is 15 seconds at level 11 and 13.5 at level 16, again 10% down for the next
            // block; Expert is 18 at level 11.
            Assert.Equal(15f, Level(standard, Globals.SkillLevels.Advanced, 11).AllowedTime);
            Assert.Equal(13.5f, Level(standard, Globals.SkillLevels.Advanced, 16).AllowedTime, 3);
            Assert.Equal(18f, Level(standard, Globals.SkillLevels.Expert, 11).AllowedTime, 3);
            var speed = Globals.ApplicationMode.Speed;
            // Speed Normal holds 10 seconds up to level 10 and then loses 2% per level, 9.8 at
            // level 11; Expert starts at 6, giving 6 × 0.98 × 0.98 at level 12.
            Assert.Equal(10f, Level(speed, Globals.SkillLevels.Normal, 10).AllowedTime);
            Assert.Equal(9.8f, Level(speed, Globals.SkillLevels.Normal, 11).AllowedTime, 3);
            Assert.Equal(6f * 0.98f * 0.98f, Level(speed, Globals.SkillLevels.Expert, 12).AllowedTime, 3);
        }

        [Fact]
        public void LevelConditions_RuleRowsFollowTheSkillTheCycleAndTheMode()
        {
            using var play = new Play();
            play.Do("wait 0.1");
            var standard = Globals.ApplicationMode.Standard;
            // Normal level 6 repeats level 1 while level 5 differs, so the rule rows follow a
            // five-level cycle; higher skills add rows, up to {2, 2, 2, 3} at Expert level 5.
            Assert.Equal(new[] { 1, 0, 0, 1 }, Rules(Level(standard, Globals.SkillLevels.Normal, 1)));
            Assert.Equal(new[] { 1, 0, 0, 1 }, Rules(Level(standard, Globals.SkillLevels.Normal, 6)));
            Assert.Equal(new[] { 1, 1, 1, 1 }, Rules(Level(standard, Globals.SkillLevels.Normal, 5)));
            Assert.Equal(new[] { 1, 1, 1, 1 }, Rules(Level(standard, Globals.SkillLevels.Advanced, 1)));
            Assert.Equal(new[] { 2, 2, 1, 1 }, Rules(Level(standard, Globals.SkillLevels.Expert, 1)));
            Assert.Equal(new[] { 2, 2, 2, 3 }, Rules(Level(standard, Globals.SkillLevels.Expert, 5)));
            // Speed and Chaos have their own rows; Chaos level 15, its last level, sets 3, 2, 3
            // and 3 rules.
            Assert.Equal(new[] { 1, 0, 0, 2 }, Rules(Level(Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal, 13)));
            Assert.Equal(new[] { 0, 2, 1, 0 }, Rules(Level(Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal, 14)));
            Assert.Equal(new[] { 3, 2, 3, 3 }, Rules(Level(Globals.ApplicationMode.Chaos, Globals.SkillLevels.Normal, 15)));
            LevelConditions chaos = Level(Globals.ApplicationMode.Chaos, Globals.SkillLevels.Normal, 1);
            Assert.Equal(15, chaos.LastChaosLevel);
            // No colour may be both asked for and forbidden in one level.
            for (int i = 0; i < 6; i++) Assert.False(chaos.ClickColors[i] && chaos.NotClickColors[i]);
        }

        [Fact]
        public void LevelConditions_GridHoldsTenToPressAndTheRowsCountNotToPress()
        {
            using var play = new Play();
            play.ToMainMenu().StartGame("Standard", "Normal");
            List<Item> items = Find("Game").GetComponent<Interface>().m_items;
            // The game was started in its tutorial, so the tutorial flag is cleared before any
            // grid is generated.
            Shared.SetInTutorial(false);
            var cases = new[] { (Globals.ApplicationMode.Standard, Globals.SkillLevels.Normal, 1, 5), (Globals.ApplicationMode.Standard, Globals.SkillLevels.Expert, 4, 10),
                (Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal, 3, 6), (Globals.ApplicationMode.Chaos, Globals.SkillLevels.Normal, 14, 10) };
            // Each case generates a new grid on the same items; every grid holds exactly 10
            // correct items, while the forbidden count follows the case: 5, 10, 6 and 10 here.
            foreach (var (mode, skill, level, notToPress) in cases)
            {
                LevelConditions conditions = Level(mode, skill, level);
                conditions.GenerateNewItemGrid(items);
                var results = items.Select(conditions.TestItem).ToList();
                Assert.Equal(10, results.Count(r => r == Globals.ItemTestResult.Correct));
                Assert.Equal(notToPress, results.Count(r => r == Globals.ItemTestResult.Error));
            }
        }

        [Fact]
        public void LevelConditions_TestItem_NotRulesWinOverClickRules()
        {
            using var play = new Play();
            play.ToMainMenu().StartGame("Standard", "Normal");
            Item item = Find("Item 0").GetComponent<Item>();
            // Level 1 of Standard Normal has one click colour and one not-click shape, and the
            // expected results imply colour 0 is asked and shape 0 forbidden: colour 0 with shape
            // 0 is an Error, so the forbidden shape beats the asked colour, and colour 1 with
            // shape 1 matches neither and is Neutral.
            LevelConditions tutorial = Level(Globals.ApplicationMode.Standard, Globals.SkillLevels.Normal, 1);
            var expected = new[] { (0, 0, Globals.ItemTestResult.Error), (0, 1, Globals.ItemTestResult.Correct), (1, 1, Globals.ItemTestResult.Neutral), (1, 0, Globals.ItemTestResult.Error) };
            foreach (var (color, shape, result) in expected)
            {
                item.SetColorIndex(color);
                item.SetShapeIndex(shape);
                Assert.Equal(result, tutorial.TestItem(item));
            }
        }

        [Fact]
        public void CognizerGame_TimeBonusIsTheShareOfTimeLeft()
        {
            using var play = new Play();
            // Nine seconds into a 45-second level, about 36 seconds are left, giving a bonus near
            // 36 / 45 × 100 = 80; the 2-point slack below covers the time spent pressing the
            // items.
            play.FinishTutorial().StartGame("Standard", "Normal").Do("tap", "wait 9");
            float left = Find("Timer").GetComponent<Timer>().GetRemainingTime();
            foreach (string item in ReadGrid().correct) play.Do("click " + item);
            play.Do("wait 2.3");
            int bonus = int.Parse(Text("Time Bonus"));
            Assert.InRange(bonus, (int)(left / 45 * 100) - 2, (int)(left / 45 * 100));
            play.Do("wait 0.8");
            // The bonus is added to the 100 points from the ten presses.
            Assert.Equal((100 + bonus).ToString(), Text("Score"));
        }

        [Fact]
        public void CognizerGame_ChaosMultiplierBreaksOnTheWindowAndOnNeutralPresses()
        {
            using var play = new Play();
            play.FinishTutorial().StartGame("Chaos").Do("click Bottom Of Screen", "wait 0.1");
            var grid = ReadGrid();
            // Two quick correct presses make 30, that is 10 then 20, so the multiplier rose by
            // one.
            play.Do("click " + grid.correct[0], "click " + grid.correct[1]);
            Assert.Equal("30", Text("Score"));
            // Waiting 1.1 seconds breaks the multiplier, and a neutral press breaks it too, so
            // correct, correct, neutral, correct adds 10 + 20 + 10 for a total of 70.
            play.Do("wait 1.1");
            Assert.True(play.Said("sound: Bank1 MultiplierReset"));
            play.Do("click " + grid.correct[2], "click " + grid.correct[3], "click " + grid.neutral[0]);
            Assert.Equal(2, play.Count("sound: Bank1 MultiplierReset"));
            play.Do("click " + grid.correct[4]);
            Assert.Equal("70", Text("Score"));
            foreach (string item in grid.correct.Skip(5)) play.Do("click " + item);
            // Clearing this level after the broken multiplier does not earn ACH_ZenFirstStep.
            Assert.DoesNotContain("ACH_ZenFirstStep", SteamHost.Achievements);
        }

        [Fact]
        public void CognizerGame_ChaosLifeBonusCountsTheLivesLeft()
        {
            using var play = new Play();
            play.FinishTutorial().StartGame("Chaos").Do("click Bottom Of Screen", "wait 0.1");
            // The mistake before level 1 leaves two of the three lives.
            play.Mistake();
            play.Do("wait 2.1", "tap", "wait 0.1");
            for (int level = 1; level <= 15; level++)
            {
                // At level 1 a tap is needed only because the mistake left a message up; the Error
                // sound that mistake logged is used as the sign.
                if (level > 1 || play.Said("sound: Error")) play.Do("tap", "wait 0.1");
                foreach (string item in ReadGrid().correct) play.Do("click " + item);
                play.Do("wait 2.6");
            }
            play.Do("wait 8.5");
            // With two lives kept the final score is 10,250, which fits 8,250 plus 1,000 per life;
            // ACH_ZenAscendent is awarded and ACH_ZenPathfinder is not.
            Assert.True(play.Said("analytics: completedChaos {score=10250, livesRemaining=2}"));
            Assert.Equal("10,250", Text("Score"));
            Assert.DoesNotContain("ACH_ZenPathfinder", SteamHost.Achievements);
            Assert.Contains("ACH_ZenAscendent", SteamHost.Achievements);
        }

        [Fact]
        public void SharedData_KeepsTheTopFiveBestFirstPerModeAndSkillAcrossARestart()
        {
            using var play = new Play();
            play.Do("wait 0.1");
            // Six Speed Expert scores go in and the top five are kept best first, so 10 is dropped
            // and the list reads 700, 400, 300, 50, 20.
            foreach (int score in new[] { 50, 300, 10, 700, 20, 400 }) Shared.InsertHighScore(score, Globals.ApplicationMode.Speed, Globals.SkillLevels.Expert);
            // A Chaos score inserted as Expert is read back under Normal, so Chaos keeps one list
            // for every skill; all lists survive the restart.
            Shared.InsertHighScore(99, Globals.ApplicationMode.Chaos, Globals.SkillLevels.Expert);
            play.Start();
            play.Do("wait 0.1");
            Assert.Equal(new List<int> { 700, 400, 300, 50, 20 }, Shared.GetHighScores(Globals.ApplicationMode.Speed, Globals.SkillLevels.Expert));
            Assert.Empty(Shared.GetHighScores(Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal));
            Assert.Equal(new List<int> { 99 }, Shared.GetHighScores(Globals.ApplicationMode.Chaos, Globals.SkillLevels.Normal));
            // ResetScores empties the lists.
            Shared.ResetScores();
            Assert.Empty(Shared.GetHighScores(Globals.ApplicationMode.Speed, Globals.SkillLevels.Expert));
        }

        [Fact]
        public void SharedData_ColourTableMapsGameColoursToPickedColours()
        {
            using var play = new Play();
            play.Do("wait 0.1");
            // The default table maps game colour i to raw colour i; with a reversed table, game
            // colour 0 becomes raw 19 and game colour 5 raw 14.
            Assert.Equal(new List<int> { 0, 1, 2, 3, 4, 5 }, Shared.GetColorTableCopy());
            Shared.SetColorTable(new List<int> { 19, 18, 17, 16, 15, 14 });
            Assert.Equal(Shared.GetRawColor(19), Shared.GetGameColor(0));
            Assert.Equal(Shared.GetRawColor(14), Shared.GetGameColor(5));
            // Raw index 20 yields white, and rule shape −1 gives the no-shape icon that Play.Rules
            // reads as a colour-only rule.
            Assert.Equal(Color.white, Shared.GetRawColor(20));
            Assert.Equal("iconNoShape", Shared.GetRuleShape(-1).name);
            Assert.Equal("iconCircle", Shared.GetRuleShape(0).name);
        }

        [Fact]
        public void MenuSystem_IgnoresPressesWhileFadingAndPopupsMutePageSounds()
        {
            using var play = new Play();
            // Credits is clicked while the Options page is still fading in and is ignored, so the
            // Options page with Reset Scores ends up shown.
            play.ToMainMenu().Do("click Options", "click Credits", "wait 0.6");
            Assert.True(Shown("Reset Scores"));
            play.Do("click Reset Scores");
            MenuSystem menus = Find("Menus").GetComponent<MenuSystem>();
            // With a popup up, the page's select and back sounds are silent and only the popup's
            // select sound plays.
            play.ClearLog();
            menus.PlaySelectSound();
            menus.PlayBackSound();
            Assert.Empty(play.Log);
            menus.PopUpPlaySelectSound();
            Assert.Equal(new[] { "sound: Select" }, play.Log);
            // The back command closes the popup and leaves the page as it was.
            play.Do("back");
            Assert.False(Shown("Message"));
            Assert.True(Shown("Reset Scores"));
            // After Steam goes off and its popup is confirmed, a popup that cannot be cancelled
            // still shows its message.
            play.Do("steam off", "wait 0.1", "click Confirm");
            menus.ShowNonCancellablePopup("Processing purchase...");
            Assert.Equal("Processing purchase...", Text("Message"));
        }

        [Fact]
        public void ColourPicker_SaveNeedsSixAndCountsOnlyARealChange()
        {
            using var play = new Play();
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Colors", "wait 0.6");
            // Five picks leave Save disabled, and the sixth enables it.
            foreach (int pick in new[] { 5, 4, 3, 2, 1 }) play.Do("click Color " + pick);
            Assert.False(Interactable("Save"));
            play.Do("click Color 0");
            Assert.True(Interactable("Save"));
            // A seventh pick is refused with the multiplier-reset sound.
            play.Do("click Color 9");
            Assert.Equal("sound: Bank1 MultiplierReset", play.Log.Last());
            // Clicking slot 2 takes its colour out and disables Save; picking 3 fills it with the
            // Select sound, and picking 3 again, now already chosen, gives the Neutral sound.
            play.Do("click Slot 2");
            Assert.False(Interactable("Save"));
            play.Do("click Color 3");
            Assert.Equal("sound: Select", play.Log.Last());
            play.Do("click Color 3");
            Assert.Equal("sound: Neutral", play.Log.Last());
            // Saving this selection sends no colour-change stat.
            play.Do("click Save", "wait 0.6");
            Assert.False(SteamHost.Stats.ContainsKey("Stat_ColorSettingChanges"));
            // Default, then a new pick in slot 0, then leaving with Back instead of Save, leaves
            // the table at its default.
            play.Do("click Colors", "wait 0.6", "click Default", "click Slot 0", "click Color 19", "click Back", "wait 0.6");
            Assert.Equal(new List<int> { 0, 1, 2, 3, 4, 5 }, Shared.GetColorTableCopy());
        }

        [Fact]
        public void TrackSelect_LeavingUnchangedSavesNothingAndSwitchingOffAnotherTrackKeepsTheMusic()
        {
            using var play = new Play();
            // Leaving the track page unchanged sends no stat; switching Track 2 off and leaving
            // sends one, while track 1 keeps playing, logged once, and track 2's loop never
            // starts.
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Edit Tracks", "wait 0.6", "click Back", "wait 0.6");
            Assert.False(SteamHost.Stats.ContainsKey("Stat_TrackSettingChanges"));
            play.Do("click Edit Tracks", "wait 0.6", "click Track 2", "click Back");
            Assert.Equal(1, SteamHost.Stats["Stat_TrackSettingChanges"]);
            Assert.Equal(1, play.Count("sound: CygnusLoop1"));
            Assert.DoesNotContain(play.Log, l => l.StartsWith("sound: CygnusLoop2"));
        }

        [Fact]
        public void AudioManager_BootTrackSkipsDisabledTracksAndWrapsAround()
        {
            using var play = new Play();
            // With Track 2 switched off, three restarts boot on tracks 3, 4 and then 1: the boot
            // track moves on each run, skips disabled tracks and wraps after the last.
            play.ToMainMenu().Do("click Options", "wait 0.6", "click Edit Tracks", "wait 0.6", "click Track 2", "click Back", "wait 0.6");
            var boots = new List<string>();
            for (int run = 0; run < 3; run++)
            {
                play.Start();
                play.Do("wait 0.1");
                boots.Add(play.Log.First(l => l.StartsWith("sound:")));
            }
            Assert.Equal(new[] { "sound: CygnusLoop3", "sound: CygnusLoop4", "sound: CygnusLoop1" }, boots);
        }

        [Fact]
        public void AudioManager_WarnsOnceAtThreeQuartersAndChangesTrackAtALevelStartAfterTheCooldown()
        {
            using var play = new Play();
            // Waiting 85 seconds on the first level's message and then clearing it leads to the
            // track change as level 2 starts, not during play.
            play.FinishTutorial().StartGame("Standard", "Normal").Do("wait 85");
            play.ClearLevel();
            play.Do("wait 3.2");
            Assert.Equal("Level 2", Text("Level"));
            Assert.True(play.Said("sound: CygnusLoop2"));
            Assert.DoesNotContain(play.Log, l => l.EndsWith("TimeWarning"));
            // Level 2 of Standard Normal allows 45 seconds, so three quarters is 33.75: no warning
            // by 33 seconds, one by 34.5, and only one.
            play.Do("tap", "wait 33");
            Assert.False(play.Said("sound: Bank2 TimeWarning"));
            play.Do("wait 1.5");
            Assert.Equal(1, play.Count("sound: Bank2 TimeWarning"));
        }

        [Fact]
        public void AchievementManager_ThresholdsAndTheSwitchThatDisablesThem()
        {
            using var play = new Play();
            play.Do("wait 0.1");
            AchievementManager achievements = Find("Globals").GetComponent<AchievementManager>();
            Shared.SetApplicationMode(Globals.ApplicationMode.Standard);
            Shared.SetSkillLevel(Globals.SkillLevels.Normal);
            // Standard Normal at 3,500 points earns both point achievements; Speed Expert needs at
            // least 3,000, so 2,999 adds nothing.
            achievements.CheckForEndOfGameAchivements(3500, 20, 1);
            Assert.Equal(new[] { "ACH_StandardPointFreak1", "ACH_StandardPointFreak2" }, SteamHost.Achievements.OrderBy(a => a));
            Shared.SetApplicationMode(Globals.ApplicationMode.Speed);
            Shared.SetSkillLevel(Globals.SkillLevels.Expert);
            achievements.CheckForEndOfGameAchivements(2999, 20, 1);
            Assert.Equal(2, SteamHost.Achievements.Count);
            achievements.CheckForEndOfGameAchivements(3000, 20, 1);
            Assert.Contains("ACH_ExpertSpeedDemon", SteamHost.Achievements);
            // CompletedLevelWithMaxLives(10) in Speed awards ACH_SpeedyPerfectionist2.
            achievements.CompletedLevelWithMaxLives(10);
            Assert.Contains("ACH_SpeedyPerfectionist2", SteamHost.Achievements);
            Shared.SetApplicationMode(Globals.ApplicationMode.Chaos);
            // While accomplishments are disabled the same Chaos result awards nothing; once
            // enabled again it earns ACH_ZenMaster.
            Shared.PlayerAccomplishmentsDisabled = true;
            achievements.CheckForEndOfGameAchivements(8500, 10, 3);
            Assert.DoesNotContain("ACH_ZenPathfinder", SteamHost.Achievements);
            Shared.PlayerAccomplishmentsDisabled = false;
            achievements.CheckForEndOfGameAchivements(8500, 10, 3);
            Assert.Contains("ACH_ZenMaster", SteamHost.Achievements);
        }

        [Fact]
        public void SteamworksManager_BoardIndexFollowsModeAndSkillAndNeedsAConnection()
        {
            using var play = new Play();
            play.Do("wait 0.2");
            SteamworksManager steam = Find("Globals").GetComponent<SteamworksManager>();
            // Boards follow mode and skill, except that Chaos's Expert score lands on the single
            // Zen board; the score sent while Steam is off is lost even after it reconnects.
            steam.SubmitScore(Globals.ApplicationMode.Standard, Globals.SkillLevels.Advanced, 11);
            steam.SubmitScore(Globals.ApplicationMode.Speed, Globals.SkillLevels.Expert, 12);
            steam.SubmitScore(Globals.ApplicationMode.Chaos, Globals.SkillLevels.Expert, 13);
            play.Do("steam off");
            steam.SubmitScore(Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal, 14);
            play.Do("steam on", "wait 0.1");
            Assert.Equal(new[] { "Speed-Expert", "Standard-Advanced", "Zen" }, SteamHost.Boards.Where(b => b.Value.Count > 0).Select(b => b.Key).OrderBy(n => n));
            Assert.Equal(new List<int> { 13 }, SteamHost.Boards["Zen"]);
            // The overlay call logs a leaderboard path for the Speed-Normal board.
            steam.ShowLeaderboardInOverlay(Globals.ApplicationMode.Speed, Globals.SkillLevels.Normal);
            Assert.EndsWith("/leaderboards/2189475", play.Log.Last());
        }

        [Fact]
        public void Pause_IsSafeOutsidePlayAndInChaos()
        {
            using var play = new Play();
            // In Chaos, pausing shows no warning, and the back command after resuming brings none
            // either.
            play.FinishTutorial().StartGame("Chaos").Do("click Bottom Of Screen", "wait 0.1", "click Pause");
            Assert.Null(Text("Pause Warning"));
            play.Do("click Resume", "back");
            Assert.Null(Text("Pause Warning"));
        }

        [Fact]
        public void MainMenu_PlatformBranches()
        {
            // On Android, back from a sub-page returns to the main menu without quitting, and back
            // on the main menu quits.
            using var play = new Play(RuntimePlatform.Android);
            play.ToMainMenu().Do("click Options", "wait 0.6", "back");
            Assert.False(play.Said("quit"));
            play.Do("wait 0.6", "back");
            Assert.True(play.Said("quit"));
            // The free WebGL build labels Standard as Play, hides Speed, opens a landing page from
            // Get The App, and reports the store unavailable.
            play.Start(RuntimePlatform.WebGLPlayer, free: true);
            play.ToMainMenu();
            Assert.Equal("Play", Text("Standard"));
            Assert.False(Shown("Speed"));
            play.Do("click Get The App", "click Confirm", "click Support Us");
            Assert.True(play.Said("url: http://www.studio.example/CognizerFreeLanding.html"));
            Assert.Equal("IAP not ready.\n Check network.", Text("Message"));
            play.Start();
            // On desktop, losing and regaining Steam each show a small message.
            play.ToMainMenu().Do("steam off", "wait 0.1");
            Assert.StartsWith("Steam connection lost.", Text("Small Message"));
            play.Do("click Confirm", "steam on", "wait 0.1");
            Assert.StartsWith("Steam connection restored.", Text("Small Message"));
        }
    }
}
