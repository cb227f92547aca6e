/*
 * Runs one Cognizer session as a state machine. Start builds the rule and grid objects and calls
 * NextLevel. Update advances the timed display states each frame, and the public Process methods
 * move between states on item presses and screen touches. Only SetState assigns m_currentState,
 * and it applies that state's interface setup as it does so. Score, lives, level number and the
 * Chaos speed-click multiplier live in fields shared by all of these, and setting the exit flag
 * hands control to Update, which loads the main menu scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class CognizerGame : MonoBehaviour
{
    /// <summary>
    /// States are entered through SetState. Update handles the timed ones,
    /// ProcessTouchBottomOfScreen the tutorial pages, and ProcessTouchAnywhere the ones that wait
    /// for a tap.
    /// </summary>
    private enum CognizerGameState
    {
        NoChange = -1,
        GameState,
        TutorialPage1,
        TutorialPage2,
        TutorialPage3,
        ChaosTutorial,
        ErrorDelayState,
        ErrorState,
        ContinueState,
        OutOfTimeDisplay,
        GameOver,
        LevelDisplay,
        LevelCompleteDisplay,
        ChaosPerfectLevelDisplay,
        ChaosCompleteDisplay,
        ChaosBonusDisplay,
        ChaosAfterBonusDisplay,
        TimeBonus,
        TimeBonusAfterBonusDisplay,
        EndGame,
        ExitGame,
    };

    //Constants
    private const float c_fadeTime = 0.25f;
    /// <summary>
    /// Durations in seconds that SetState loads into m_displayTimer for the timed display states;
    /// c_fadeTime above is passed as a grid opacity, not as a duration.
    /// </summary>
    private const float c_errorDisplayDelay = 2.0f;
    private const float c_outOfTimeDisplayDelay = 2.0f;
    private const float c_levelCompleteDisplay = 1.5f;
    private const float c_chaosCompleteDisplay = 3.0f;
    private const float c_chaosAfterBonusDisplay = 2.0f;
    private const float c_timeBonusCountUpDisplay = 0.75f;
    private const float c_timeBonusAfterDisplay = 0.75f;
    /// <summary>
    /// Used both as the bonus for each remaining life and as the count-up rate, so each life takes
    /// one second to tally: 3 lives give a 3000 point bonus counted over about 3 seconds.
    /// </summary>
    private const float c_chaosBonusPerSec = 1000.0f;

    //Vars
    private List<Item> m_items = new List<Item>();
    private Interface m_interface;
    private SharedData m_sharedData;
    private AnalyticsHandler m_analyticsHandler;
    private LevelConditions m_levelConditions;
    private int m_currentLevel;
    private int m_score;
    private int m_lives;
    private CognizerGameState m_currentState;
    private float m_displayTimer;
    private int m_correctClicks;
    /// <summary>
    /// Grid index of the wrongly pressed item, kept so the error states can hide every other item.
    /// </summary>
    private int m_errorItem;
    /// <summary>
    /// Time-bonus tally state, filled when TimeBonus is entered and drained by Update over
    /// c_timeBonusCountUpDisplay.
    /// </summary>
    private float m_timeRemainingAtCompletion;
    private float m_totalTimeBonus;
    private float m_remainingTimeBonus;
    private float m_bonusAdded;
    /// <summary>
    /// Target and running count of the Chaos end-of-game life bonus while it counts up.
    /// </summary>
    private float m_chaosBonusToAdd;
    private float m_chaosBonusAdded;
    /// <summary>
    /// Set by ProcessItemPress and cleared at the top of each Update, so a tap that hit an item is
    /// not also handled by ProcessTouchAnywhere before the next frame.
    /// </summary>
    private bool m_clickLatch;
    /// <summary>
    /// Once set, Update loads the main menu as soon as no touches remain.
    /// </summary>
    private bool m_exitGameFlag;
    private bool m_gamePaused;

    //Chaos Vars
    private float m_speedClickTimer;
    private int m_speedClickMultiplier;
    /// <summary>
    /// Length of the speed-click window, also used as the hold time of ChaosPerfectLevelDisplay.
    /// </summary>
    private float m_speedClickWindow = 1.0f;

    public bool IsPaused
    {
        get
        {
            return m_gamePaused;
        }
    }

    //see if it is OK to pull up the pause screen
    public bool IsSafeToPause
    {
        get
        {
            // True in every state except active play, and in Chaos mode during play as well.
            return (m_currentState != CognizerGameState.GameState || 
            m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos);
        }
    }

    //Unity functions
    private void Start()
    {
        m_interface = GetComponent<Interface>();
        
        GameObject globalDataObj = GameObject.Find("Globals");
        // Without the Globals object Start stops here, before any level is set up.
        if (globalDataObj == null)
        {
            return;
        }

        m_sharedData = globalDataObj.GetComponent<SharedData>();
        m_analyticsHandler = globalDataObj.GetComponent<AnalyticsHandler>();

        if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
        {
            m_interface.SetTimerVisible(false);
        }
        // Level conditions are built from the shared settings and handed to the interface before
        // the grid is created, and the game parameters are set once the item list exists.
        m_levelConditions = new LevelConditions(m_sharedData);
        m_interface.Initialize(m_levelConditions);
        m_items = m_interface.InitializeGrid();
        m_levelConditions.SetUpGameParameters();

        // Starts at 0 because NextLevel increments before setting up, so play begins at level 1.
        m_currentLevel = 0;
        SetLives(Globals.MaxLives);
        ResetScore();
        m_speedClickMultiplier = 1;
        m_interface.SetScoreDisplay(m_score);
        m_interface.ClearChaosBonusDisplay();

        // If the player hasn't played a Cognizer game before, automatically run the tutorial
        if (!m_sharedData.DidTutorial)
        {
            m_sharedData.SetInTutorial(true);
        }

        NextLevel();
    }

    private void Update()
    {
        // While paused nothing runs, not even a pending exit; ExitGame clears the pause so the
        // exit can go ahead.
        if (m_gamePaused)
        {
            return;
        }
        
        // The scene change waits until no touches are active, so the tap that set the flag has
        // been released first.
        if (m_exitGameFlag && Input.touchCount == 0)
        {
            m_sharedData.PlayerAccomplishmentsDisabled = false;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            return;
        }
        
        m_clickLatch = false;

        // Handle Chaos mode speed-clicking multiplier window and button
        if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
        {
            // The speed-click window only drains during active play, so display states such as
            // ChaosPerfectLevelDisplay leave it as it was.
            if (m_speedClickTimer > 0 && m_currentState == CognizerGameState.GameState)
            {
                m_speedClickTimer = Mathf.Max(0, m_speedClickTimer - Time.deltaTime);

                // If we run out of time clicking to get the multiplier, reset the multipliers
                if (m_speedClickTimer == 0)
                {
                    // Letting the window run out drops the multiplier back to 1 and plays the
                    // reset sound.
                    ResetMultipliers(true);
                }
            }
        }

        switch (m_currentState)
        {
            case CognizerGameState.GameState:
                // Chaos has no level timer, so only timed modes can run out of time; entering
                // OutOfTimeDisplay costs a life.
                if (m_interface.GetRemainingTime() == 0 && m_sharedData.ApplicationMode != Globals.ApplicationMode.Chaos)
                {
                    // Play error noise
                    m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Error);

                    SetState(CognizerGameState.OutOfTimeDisplay);
                }
                break;
            
            case CognizerGameState.ErrorDelayState:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    m_interface.HideAllItemsExcept(m_errorItem);
                    SetState(CognizerGameState.ErrorState);
                }
                break;
            
            case CognizerGameState.OutOfTimeDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    SetState(CognizerGameState.ErrorState);
                }
                break;
            
            case CognizerGameState.LevelCompleteDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    // Chaos levels have no time bonus and move straight on; other modes tally the
                    // remaining time first.
                    if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
                    {
                        NextLevel();
                    }
                    else
                    {
                        SetState(CognizerGameState.TimeBonus);
                    }
                }
                break;
            
            case CognizerGameState.ChaosPerfectLevelDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    SetState(CognizerGameState.LevelCompleteDisplay);
                }
                break;
            
            case CognizerGameState.ChaosCompleteDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    SetState(CognizerGameState.ChaosBonusDisplay);
                }
                break;
            
            case CognizerGameState.ChaosBonusDisplay:
                // Counts up at c_chaosBonusPerSec points per second until the per-life target is
                // reached.
                m_chaosBonusAdded += Time.deltaTime * c_chaosBonusPerSec;
                if (m_chaosBonusAdded >= m_chaosBonusToAdd)
                {
                    // The running count is zeroed before the display call below, so the frame that
                    // commits the bonus shows m_score, which now includes it, without adding it
                    // twice.
                    m_chaosBonusAdded = 0;
                    ChangeScore((int)Mathf.Floor(m_chaosBonusToAdd));
                    SetState(CognizerGameState.ChaosAfterBonusDisplay);
                }
                m_interface.SetScoreDisplay(m_score + (int)m_chaosBonusAdded);
                break;
            
            case CognizerGameState.ChaosAfterBonusDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    SetState(CognizerGameState.GameOver);
                }
                break;
            
            case CognizerGameState.TimeBonus:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0) 
                {
                    m_displayTimer = 0;
                }

                // fraction falls from 1 to 0 as the timer runs out, draining the shown time to
                // zero while the bonus fills.
                float fraction = m_displayTimer / c_timeBonusCountUpDisplay;
                m_interface.SetRemainingTime(fraction * m_timeRemainingAtCompletion);
                // thisAdd is the bonus still outstanding at this fraction, so m_bonusAdded always
                // equals m_totalTimeBonus minus it. Example: a total of 25 at fraction 0.4 leaves
                // 10 outstanding and 15 added; at fraction 0 all 25 have been added.
                float thisAdd = fraction * m_totalTimeBonus;
                float actualChange = m_remainingTimeBonus - thisAdd;
                m_bonusAdded += actualChange;
                m_remainingTimeBonus -= actualChange;

                // Only the display includes the bonus here; m_score itself changes in
                // TimeBonusAfterBonusDisplay.
                m_interface.SetScoreDisplay(m_score + Mathf.RoundToInt(m_bonusAdded));
                m_interface.SetTimeBonusText(Mathf.RoundToInt(m_bonusAdded));

                // The exact comparison works because the timer was clamped to 0 above.
                if (m_displayTimer == 0)
                {
                    SetState(CognizerGameState.TimeBonusAfterBonusDisplay);
                }
                break;
            
            case CognizerGameState.TimeBonusAfterBonusDisplay:
                m_displayTimer -= Time.deltaTime;
                if (m_displayTimer <= 0)
                {
                    // The rounded bonus is committed once, matching the value last shown.
                    ChangeScore(Mathf.RoundToInt(m_bonusAdded));
                    m_interface.SetScoreDisplay(m_score);
                    NextLevel();
                }
                break;
            
            default:
                break;
        }
    }

    public void PauseGame(bool paused)
    {
        m_gamePaused = paused;
    }
    
    /// <summary>
    /// Clears the pause so the next Update is not skipped and can act on the exit flag.
    /// </summary>
    public void ExitGame()
    {
        m_gamePaused = false;
        m_exitGameFlag = true;
    }
    
    /// <summary>
    /// Scores one press on grid item itemNum, an index into m_items. The current state is not
    /// checked here; SetState makes the grid touchable only when entering GameState.
    /// </summary>
    public void ProcessItemPress(int itemNum)
    {
        m_clickLatch = true;

        // Track result and score
        int basePoints = 10;
        Globals.ItemTestResult result = m_levelConditions.TestItem(m_items[itemNum]);
        // Cheat returns result as given.
        result = Cheat(result, itemNum);

        // Speedclicking Chaos Mode multiplier logic to determine the multiplier to use when scoring points
        if (result == Globals.ItemTestResult.Correct && m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
        {   
            // If still had time left on the window, multiplier increases
            if (m_speedClickTimer > 0)
            {
                // Example with the 1 s window: correct clicks 0.5 s apart score 10, 20, 30 as the
                // multiplier goes 1, 2, 3; a longer gap, or the window draining in Update, starts
                // again at 1. The multiplier has no upper bound, and the achievement fires only
                // when it becomes exactly 10.
                m_speedClickMultiplier++;
                if (m_speedClickMultiplier == 10)
                {
                    m_sharedData.AchievesManager.GotZen10xMultiplier();
                }
            }
            else
            {
                m_speedClickMultiplier = 1;
            }

            basePoints *= m_speedClickMultiplier;
            // Each correct Chaos click reopens the full window.
            m_speedClickTimer = m_speedClickWindow;
        }

        switch (result)
        {
            case Globals.ItemTestResult.Neutral:
                // A neutral item stays on the grid, dimmed; in Chaos it also costs the multiplier.
                m_items[itemNum].StartDimAnimation();

                if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
                { 
                    ResetMultipliers(true);
                }
                else
                {
                    m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Neutral);
                }
                break;
            
            case Globals.ItemTestResult.Correct:
                // Increment score and array position
                ChangeScore(basePoints);
                m_interface.SetScoreDisplay(m_score);

                // Remove item
                m_items[itemNum].SetTouchable(false);
                // Hidden items are also made untouchable, and m_correctClicks counts toward
                // NumItemsToClick.
                m_items[itemNum].SetVisible(false);
                m_correctClicks++;

                // Get sound at proper pitch for chaos mode
                if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
                {
                    m_interface.ActivateMultiplier(m_speedClickMultiplier, itemNum);
                    // The second argument follows the multiplier in Chaos and the number of
                    // correct clicks in this level otherwise.
                    m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Multiplier, m_speedClickMultiplier);
                }
                else
                {
                    m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Multiplier, m_correctClicks);
                }

                // If out of numbers at this point, level complete
                if (m_correctClicks == m_levelConditions.NumItemsToClick)
                {
                    // Clearing a level while in the tutorial ends it and marks it done, so
                    // NextLevel will not show the tutorial pages again.
                    if (m_sharedData.InTutorial)
                    {
                        m_analyticsHandler.SendTutorialEvent("Completed");
                        m_sharedData.SetInTutorial(false);
                        m_sharedData.SetDidTutorial(true);
                        m_sharedData.AchievesManager.UpdateAchievement(Globals.Achievements.ThatWasEasy);
                    }

                    if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
                    {
                        // A level cleared with the multiplier at exactly 10 first holds
                        // ChaosPerfectLevelDisplay for one window length before Level Complete.
                        if (m_speedClickMultiplier == 10)
                        {
                            SetState(CognizerGameState.ChaosPerfectLevelDisplay);
                        }
                        else
                        {
                            SetState(CognizerGameState.LevelCompleteDisplay);
                        }
                    }
                    else
                    {
                        SetState(CognizerGameState.LevelCompleteDisplay);
                    }
                }
                break;
            
            case Globals.ItemTestResult.Error:
                // Play error noise
                m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.Error);

                // Stored for ErrorDelayState, which hides every item but this one.
                m_errorItem = itemNum;
                m_interface.BlinkNotRulesForItem(itemNum);
                m_interface.ClearMultipliers();

                // A tutorial mistake costs no life: TutorialPage3 bypasses ErrorDelayState, and
                // its bottom touch replays the level.
                if (m_sharedData.InTutorial)
                {
                    SetState(CognizerGameState.TutorialPage3);
                }
                else
                {
                    SetState(CognizerGameState.ErrorDelayState);
                }
                break;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Advances the tutorial pages. SetState enables the bottom-of-screen button only on the
    /// tutorial states, and every other state ignores this touch.
    /// </summary>
    public void ProcessTouchBottomOfScreen()
    {
        switch (m_currentState)
        {
            case CognizerGameState.TutorialPage1:
                m_interface.BlinkClickRuleNum(0, false);
                SetState(CognizerGameState.TutorialPage2);
                break;
            
            case CognizerGameState.TutorialPage2:
                m_interface.BlinkNotRuleNum(0, false);
                // Page 2 leads straight into play on the grid NextLevel already set up, with no
                // LevelDisplay.
                SetState(CognizerGameState.GameState);
                break;
            
            case CognizerGameState.TutorialPage3:
                // Page 3 follows a mistake, so the level is rebuilt and the score from the failed
                // attempt cleared.
                InitializeCurrentLevel();
                ResetScore();
                m_interface.SetScoreDisplay(0);
                SetState(CognizerGameState.GameState);
                break;

            case CognizerGameState.ChaosTutorial:
                InitializeCurrentLevel();
                ResetScore();
                m_interface.SetScoreDisplay(0);
                SetState(CognizerGameState.GameState);
                m_sharedData.SetSawChaosTutorial(true);
                break;
            
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the states that wait for a tap: continue, start of level, after an error, and game
    /// over.
    /// </summary>
    public void ProcessTouchAnywhere()
    {
        // Bug fix: Doing two different clicks at once was going through both, so had to implement latch
        if (m_clickLatch)
        {
            return;
        }

        switch (m_currentState)
        {
            case CognizerGameState.ContinueState:
                m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

                NextLevel();
                break;
            
            case CognizerGameState.LevelDisplay:
                m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

                SetState(CognizerGameState.GameState);
                break;
            
            case CognizerGameState.ErrorState:
                m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

                // With lives left, the same level number is rebuilt with a new grid and shown
                // again; at zero the game ends.
                if (m_lives == 0)
                {
                    SetState(CognizerGameState.GameOver);
                }
                else
                {
                    InitializeCurrentLevel();
                    SetState(CognizerGameState.LevelDisplay);
                }
                break;
            
            case CognizerGameState.GameOver:
                m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);

                // Results are stored and submitted here, then the exit flag hands over to Update.
                m_sharedData.SetLastScore(m_score);
                m_sharedData.SetLastMode(m_sharedData.ApplicationMode);
                m_sharedData.SetLastSkill(m_sharedData.SkillLevel);
                m_sharedData.SteamManager.SubmitScore(m_sharedData.ApplicationMode, m_sharedData.SkillLevel, m_score);
                m_sharedData.InsertHighScore(m_score, m_sharedData.ApplicationMode, m_sharedData.SkillLevel);
                m_exitGameFlag = true;
                break;

            default:
                break;
        }
    }

    #region Helpers

    // Cheat by changing the results of a click
    private Globals.ItemTestResult Cheat(Globals.ItemTestResult result, int itemNum)
    {
        return result;
    }

    /// <summary>
    /// Applies the entry setup for newState and only then records it, so m_currentState still holds
    /// the previous state inside the switch. Each call first enables the pause button, disables the
    /// bottom button and restores full grid opacity, and the cases override these as needed; a
    /// state with no case, such as NoChange, gets only these defaults.
    /// </summary>
    private void SetState(CognizerGameState newState)
    {
        // Configuration
        m_interface.EnabledPauseButton(true);
        m_interface.EnableBottomOfScreenButton(false);

        // Presets
        m_interface.SetGridOpacity(1);

        switch (newState)
        {
            case CognizerGameState.GameState:
                m_interface.ShowTutorialText(0);
                m_interface.ClearLevelMessage();
                m_interface.ClearMultipliers();
                m_interface.SetGridTouchable(true);
                m_interface.SetGridVisible(true);
                m_interface.ClearStatusMessage();
                m_interface.StartTimer();
                break;
            
            case CognizerGameState.TutorialPage1:
                m_analyticsHandler.SendTutorialEvent("Page 1");
                m_interface.SetGridTouchable(false);
                m_interface.SetGridVisible(false);
                m_interface.ShowTutorialText(1);
                m_interface.ClearLevelMessage();
                m_interface.EnabledPauseButton(false);
                m_interface.BlinkClickRuleNum(0, true);
                m_interface.SetStatusMessage("Touch here to continue");
                m_interface.EnableBottomOfScreenButton(true);
                break;
            
            case CognizerGameState.TutorialPage2:
                m_analyticsHandler.SendTutorialEvent("Page 2");
                m_interface.SetGridTouchable(false);
                m_interface.SetGridVisible(false);
                m_interface.ShowTutorialText(2);
                m_interface.ClearLevelMessage();
                m_interface.EnabledPauseButton(false);
                m_interface.BlinkNotRuleNum(0, true);
                m_interface.SetStatusMessage("Touch here to continue");
                m_interface.EnableBottomOfScreenButton(true);
                break;
            
            case CognizerGameState.TutorialPage3:
                m_analyticsHandler.SendTutorialEvent("Page 3");
                m_interface.StopTimer();
                m_interface.SetGridTouchable(false);
                m_interface.SetGridVisible(false);
                m_interface.ShowTutorialText(3);
                m_interface.ClearLevelMessage();
                m_interface.EnabledPauseButton(false);
                m_interface.SetStatusMessage("Touch here to continue");
                m_interface.EnableBottomOfScreenButton(true);
                break;

            case CognizerGameState.ChaosTutorial:
                m_analyticsHandler.SendTutorialEvent("Chaos");
                m_interface.StopTimer();
                m_interface.SetGridTouchable(false);
                m_interface.SetGridVisible(false);
                m_interface.ShowTutorialText(4);
                m_interface.ClearLevelMessage();
                m_interface.EnabledPauseButton(false);
                m_interface.SetStatusMessage("Touch here to continue");
                m_interface.EnableBottomOfScreenButton(true);
                break;

            case CognizerGameState.ErrorDelayState:
                m_interface.EnabledPauseButton(false);
                // The life is taken on entry, so MinusLife runs once per mistake, before the error
                // screen.
                MinusLife();
                m_interface.SetGridTouchable(false);
                m_interface.StopTimer();
                m_displayTimer = c_errorDisplayDelay;
                m_interface.SetLevelMessage("Woops!", 0);
                // c_fadeTime serves as an opacity here, dimming the grid to 0.25.
                m_interface.SetGridOpacity(c_fadeTime);
                m_interface.HideAllItemsExcept(m_errorItem);

                // Report to achieves - mistake
                m_sharedData.AchievesManager.IncrementStat(Globals.Stats.Mistake);

                break;
            
            case CognizerGameState.ErrorState:
                m_interface.ClearLevelMessage();
                m_interface.SetStatusMessage("Touch anywhere to continue");
                m_interface.EnabledPauseButton(false);
                break;
            
            case CognizerGameState.ContinueState:
                m_interface.EnabledPauseButton(false);
                m_interface.ClearLevelMessage();
                m_interface.SetGridOpacity(1);
                m_interface.SetStatusMessage("Touch anywhere to continue");

                break;
            
            case CognizerGameState.OutOfTimeDisplay:
                // Unlike ErrorDelayState this does not stop the timer, which has already reached
                // zero.
                MinusLife();
                m_interface.SetGridTouchable(false);
                m_displayTimer = c_outOfTimeDisplayDelay;
                m_interface.SetGridOpacity(c_fadeTime);
                m_interface.SetLevelMessage("Out Of Time", 0);
                break;
            
            case CognizerGameState.GameOver:
                // m_currentLevel is the level being played or last cleared when the game ends.
                m_analyticsHandler.SendFinishedGameEvent(m_sharedData.ApplicationMode, m_sharedData.SkillLevel, m_currentLevel, m_score);

                m_interface.ClearChaosBonusDisplay();
                m_interface.SetRuleIndicatorsVisible(false);
                m_interface.SetTimerVisible(false);
                m_interface.SetGridVisible(false);
                m_interface.SetLevelMessage("Game Over", 0);
                m_interface.SetStatusMessage("Touch anywhere to exit");
                m_interface.EnabledPauseButton(false);

                // Report to achieves - end of game
                m_sharedData.AchievesManager.CheckForEndOfGameAchivements(m_score, m_currentLevel, m_lives);
                break;
            
            case CognizerGameState.LevelDisplay:
                m_interface.SetGridTouchable(false);
                m_interface.SetGridVisible(false);

                if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
                {
                    m_interface.SetLevelMessage(string.Format("Level {0}", m_currentLevel.ToString()), 0);
                }
                else
                {
                    // Timed modes pass the level's allowed time with the message; Chaos passes 0.
                    m_interface.SetLevelMessage(string.Format("Level {0}", m_currentLevel.ToString()), m_levelConditions.AllowedTime);
                }
                m_interface.SetStatusMessage("Touch anywhere to start");
                m_interface.EnabledPauseButton(false);
                break;
            
            case CognizerGameState.LevelCompleteDisplay:
                m_interface.StopTimer();
                m_interface.SetGridTouchable(false);
                m_interface.SetGridOpacity(c_fadeTime);
                m_interface.SetMultiplierOpacity(c_fadeTime);
                m_interface.SetLevelMessage("Level Complete", 0);
                m_displayTimer = c_levelCompleteDisplay;

                // Report to achieves - level complete
                if (m_lives == Globals.MaxLives)
                {
                    m_sharedData.AchievesManager.CompletedLevelWithMaxLives(m_currentLevel);
                }

                break;
            
            case CognizerGameState.ChaosPerfectLevelDisplay:
                m_interface.SetGridTouchable(false);
                // Holds the perfect-level display for one speed-click window before Level
                // Complete.
                m_displayTimer = m_speedClickWindow;
                break;
            
            case CognizerGameState.ChaosCompleteDisplay:
                m_interface.EnabledPauseButton(false);
                m_interface.SetLevelMessage("Game Complete!", 0);
                m_interface.SetGridVisible(false);
                m_interface.ClearMultipliers();
                m_displayTimer = c_chaosCompleteDisplay;
                // The analytics score adds Globals.ChaosLifeBonus per life itself, while m_score
                // gains its life bonus later in ChaosBonusDisplay.
                m_analyticsHandler.SendCompletedChaosModeEvent(m_score + (m_lives * Globals.ChaosLifeBonus), m_lives);
                break;
            
            case CognizerGameState.ChaosBonusDisplay:
                m_interface.EnabledPauseButton(false);
                m_interface.ShowChaosBonusText(true);
                m_chaosBonusToAdd = 0;
                m_chaosBonusAdded = 0;
                // Each remaining life moves into the bonus: its heart leaves the lives display, a
                // bonus heart is shown, and the target grows by 1000. m_lives itself is left
                // unchanged.
                for (int i = 0; i < m_lives; i++)
                {
                    m_interface.MinusLife();
                    m_interface.ShowChaosBonusHeart(i, true);
                    m_chaosBonusToAdd += c_chaosBonusPerSec;
                }
                break;
            
            case CognizerGameState.ChaosAfterBonusDisplay:
                m_interface.EnabledPauseButton(false);
                m_displayTimer = c_chaosAfterBonusDisplay;
                break;
            
            case CognizerGameState.TimeBonus:
                m_interface.SetTimeBonusMode(true);
                m_interface.SetTimeBonusText(0);
                m_interface.SetGridTouchable(false);
                m_interface.SetGridOpacity(c_fadeTime);
                m_interface.SetLevelMessage("Time Bonus", 0);
                m_displayTimer = c_timeBonusCountUpDisplay;

                // Remaining time is read here before the tally drains it. Example: 15 s left of 60
                // gives a bonus of 15 / 60 * 100 = 25 points.
                m_timeRemainingAtCompletion = m_interface.GetRemainingTime();
                m_totalTimeBonus = m_interface.GetRemainingTime() / m_interface.GetTotalTime() * 100;
                m_remainingTimeBonus = m_totalTimeBonus;
                m_bonusAdded = 0;

                break;
            
            case CognizerGameState.TimeBonusAfterBonusDisplay:
                m_interface.SetGridTouchable(false);
                m_interface.SetGridOpacity(c_fadeTime);
                m_displayTimer = c_timeBonusAfterDisplay;
                break;
            
            default:
                break;
        }

        m_currentState = newState;
    }

    /// <summary>
    /// Shared by the speed-click timeout, neutral Chaos presses and level setup; only the level
    /// setup call is silent.
    /// </summary>
    private void ResetMultipliers(bool playSound)
    {
        if (playSound)
        {
            m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MultiplierReset);
        }

        m_interface.ClearMultipliers();
        m_speedClickMultiplier = 1;
        m_speedClickTimer = 0;
    }

    private void NextLevel()
    {
        // Chaos ends after LastChaosLevel instead of advancing, leading into the completion and
        // life bonus states.
        if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos &&
            m_currentLevel == m_levelConditions.LastChaosLevel)
        {
            SetState(CognizerGameState.ChaosCompleteDisplay);
            return;
        }

        m_currentLevel++;
        m_levelConditions.SetupLevel(m_currentLevel);

        InitializeCurrentLevel();
        // The main tutorial comes first; the Chaos tutorial shows until SawChaosTutorial is set.
        if (m_sharedData.InTutorial)
        {
            SetState(CognizerGameState.TutorialPage1);
        }
        else if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos && 
                    !m_sharedData.SawChaosTutorial)
        { 
            SetState(CognizerGameState.ChaosTutorial);
        }
        else
        {
            SetState(CognizerGameState.LevelDisplay);
            m_sharedData.AudioObject.NextLevelStarting();
        }
    }

    /// <summary>
    /// Rebuilds the current level without changing its number, so it serves new levels as well as
    /// retries after a mistake or a tutorial page. The grid is regenerated into the same m_items
    /// list that ProcessItemPress indexes.
    /// </summary>
    private void InitializeCurrentLevel()
    {
        m_interface.SetTimeBonusMode(false);

        m_correctClicks = 0;

        ResetMultipliers(false);
        
        m_interface.InitializeRuleDisplay();
        m_levelConditions.GenerateNewItemGrid(m_items);

        // Only timed modes get a level timer.
        if (m_sharedData.ApplicationMode != Globals.ApplicationMode.Chaos)
        {
            m_interface.InitializeTimer(m_levelConditions.AllowedTime);
        }
    }

    private void ResetScore()
    {
        m_score = 0;
    }

    private void ChangeScore(int delta)
    {
        m_score += delta;
    }

    /// <summary>
    /// Clamps at Globals.MaxLives, yet the interface is told to add a heart either way.
    /// </summary>
    private void AddLife()
    {
        m_lives++;
        if (m_lives > Globals.MaxLives)
        {
            m_lives = Globals.MaxLives;
        }
        m_interface.AddLife();
    }

    /// <summary>
    /// Floors at zero; the interface MinusLife call still runs at zero.
    /// </summary>
    private void MinusLife()
    {
        m_lives--;
        if (m_lives < 0)
        {
            m_lives = 0;
        }
        m_interface.MinusLife();
    }

    /// <summary>
    /// Clamps only the upper bound and shows the clamped count.
    /// </summary>
    private void SetLives(int lives)
    {
        if (lives > Globals.MaxLives)
        {
            lives = Globals.MaxLives;
        }

        m_lives = lives;
        m_interface.SetLives(lives);
    }

    #endregion
}
