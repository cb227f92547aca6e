/*
 * Acts as the game screen's display and input hub, linking editor-assigned UI objects, the item
 * grid, rule indicators, timer, lives and multipliers to a CognizerGame on the same GameObject.
 * Input arrives from item clicks, taps anywhere, the bottom-of-screen button, the pause button and
 * an external back-button event. It is either forwarded to CognizerGame or handled here as pause
 * and resume. The public Set, Show and Clear methods let other code change what is displayed.
 * Initialize must run before any input or rule call, and InitializeGrid before ActivateMultiplier,
 * because they supply the shared data, game and transforms those methods use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Interface : MonoBehaviour {
	
	// initialize in editor
	public GameObject m_pauseMenuObject;
	public Text m_levelText;
	public Text m_timeLimitText;
	public Text m_timeBonusText;
	public Text m_scoreText;
	public Text m_statusText;
	public Text m_tutorialText1;
	public Text m_tutorialText2;
	public Text m_tutorialText3;
	public Text m_tutorialText4;
	public Text m_chaosBonusText;
	public Text m_pauseDisabledAchievementsAndScoresText;
	public SpriteRenderer[] m_chaosBonusHearts;
	public List< Item > m_items;
	public Timer m_timer;
	public GameObject m_pauseButton;
	public GameObject m_bottomOfScreenButton;
	public RuleIndicator[] m_clickRuleIndicators;
	public RuleIndicator[] m_notClickRuleIndicators;

	/// <summary>
	/// Null until Initialize runs, so Update, the press handlers and pause all depend on Initialize
	/// having been called first.
	/// </summary>
	private CognizerGame m_cognizerGame;
	/// <summary>
	/// InitializeGrid fills this in item order, so index i matches m_items[i] and the item number
	/// given to Item.Init; ActivateMultiplier reads positions from it.
	/// </summary>
	private List< Transform > m_itemTransforms = new List< Transform >();
	private LevelConditions m_levelConditions;
	private SharedData m_sharedData;
	private LifeIndicator m_lifeIndicator;
	private Multipliers m_multipliers;
	private ExternalBackButtonMonitor m_externalBackButtonMonitor;

	public int Lives {
		get {
			return m_lifeIndicator.Lives;
		}
	}	

	/// <summary>
	/// Resolves LifeIndicator and Multipliers from the same GameObject; Lives and the life and
	/// multiplier wrappers below go straight through these references.
	/// </summary>
	void Awake()
	{
		m_lifeIndicator = GetComponent<LifeIndicator>();
		m_multipliers = GetComponent<Multipliers>();
	}

	void Start()
	{
		GameObject globalObject = GameObject.Find( "Globals" );
		m_externalBackButtonMonitor = globalObject.GetComponent< ExternalBackButtonMonitor >();

		// The subscription is optional, and OnDestroy removes it under the same check so the
		// monitor does not keep a handler that points at a destroyed component.
		if (m_externalBackButtonMonitor != null) {
			m_externalBackButtonMonitor.OnExternalBackPressed += ExternalBackPress;
		}
	}

	protected virtual void OnDestroy () {
		if (m_externalBackButtonMonitor != null) {
			m_externalBackButtonMonitor.OnExternalBackPressed -= ExternalBackPress;
		}
	}

	
	// Update is called once per frame
	void Update () {

		// True only on the frame a left mouse press or the first touch begins, so a held press
		// counts once.
		if (Input.GetMouseButtonDown(0) || ( Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began ))
		{
			m_cognizerGame.ProcessTouchAnywhere();
		}

	}



	// initializers //////////
	public void Initialize( LevelConditions levelConditions)
	{
		// Find shared data object by name in scene. Helpfull when running from game scene.
		GameObject globalObject = GameObject.Find( "Globals" );
		m_sharedData = globalObject.GetComponent< SharedData >();

		m_cognizerGame = GetComponent< CognizerGame >();
		m_levelConditions = levelConditions;

		// Chaos mode runs without a time limit: the timer is hidden and its component is disabled,
		// so Unity stops calling its Update.
		if(m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
		{
			m_timer.SetVisible( false );
			m_timer.enabled = false;
		}
	}


	/// <summary>
	/// Back acts as a toggle. While paused it resumes; otherwise it pauses only when the pause
	/// button is showing, the same test OnApplicationFocus uses.
	/// </summary>
	public void ExternalBackPress()
	{
		if (m_cognizerGame.IsPaused) {
			PauseResumePress();
		} else {

			// if m_pauseButton is hidden, 'back button' does nothing. (Also for "devices with a back button".)
			if (m_pauseButton.activeSelf)
				PausePress();
			else
				m_sharedData.AudioObject.PlaySoundEffect( Globals.SFX.Neutral );
		}
	}



	// Pause menu press //////////
	public void PauseResumePress()
	{
		m_sharedData.AudioObject.PlaySoundEffect( Globals.SFX.MenuSelect );

		// Undoes each step of PauseGame: restarts the timer, hides the menu, unpauses the game and
		// shows the pause button again.
		m_timer.StartTimer();
		m_pauseMenuObject.SetActive(false);
		m_cognizerGame.PauseGame( false );
		EnabledPauseButton( true );
	}



	// Pause menu press //////////
	public void PauseExitPress()
	{
		m_sharedData.AudioObject.PlaySoundEffect( Globals.SFX.MenuBack );

		m_cognizerGame.ExitGame();
	}



	// Item press //////////
	public void ItemPress( int itemNum )
	{
		m_cognizerGame.ProcessItemPress(itemNum);
	}

	
	public void EnableBottomOfScreenButton( bool enabled)
	{
		m_bottomOfScreenButton.SetActive(enabled);
	}

	// Bottom of screen press //////////
	public void BottomOfScreenPress()
	{
		m_sharedData.AudioObject.PlaySoundEffect( Globals.SFX.MenuSelect );

		m_cognizerGame.ProcessTouchBottomOfScreen();
	}
	
	

	// Pause button press //////////
	public void PausePress()
	{
		m_sharedData.AudioObject.PlaySoundEffect( Globals.SFX.MenuSelect );

		PauseGame();
	}


	/// <summary>
	/// Shared by the pause button, the back button and loss of focus. Hiding the pause button here
	/// also stops OnApplicationFocus from pausing a second time.
	/// </summary>
	private void PauseGame()
	{
		m_timer.StopTimer();
		m_pauseMenuObject.SetActive(true);
		EnabledPauseButton( false );
		m_cognizerGame.PauseGame( true );

		// if app not safe to pause... can set it unsafe in the game itself, can not reset.
		if( m_sharedData.SteamManager.IsSteamPlatform() && !m_cognizerGame.IsSafeToPause )
		{
			// On Steam, pausing while the game reports it unsafe turns player accomplishments off;
			// this class never sets the flag back to false, and the notice is shown on each such
			// pause.
			m_sharedData.PlayerAccomplishmentsDisabled = true;
			m_pauseDisabledAchievementsAndScoresText.enabled = true;
		}
		else
		{
			m_pauseDisabledAchievementsAndScoresText.enabled = false;
		}
	}

	
	void OnApplicationFocus(bool focused) {

		// Pauses on focus loss only while the pause button is visible, so an already paused game,
		// or one with the button hidden, is left alone; regaining focus does not resume.
		if (!focused && m_pauseButton.activeSelf)
		{
			PauseGame();
		}
	}


	
	// Text items //////////
	public void ShowTutorialText( int num)
	{
		// All four are hidden first, so any num outside 1 to 4, such as 0, simply clears the
		// tutorial text.
		m_tutorialText1.enabled = false;
		m_tutorialText2.enabled = false;
		m_tutorialText3.enabled = false;
		m_tutorialText4.enabled = false;
		
		switch(num)
		{
			case 1: m_tutorialText1.enabled = true; break;
			case 2: m_tutorialText2.enabled = true; break;
			case 3: m_tutorialText3.enabled = true; break;
			case 4: m_tutorialText4.enabled = true; break;
		}
	}
	


	public void ShowChaosBonusText( bool show)
	{
		m_chaosBonusText.enabled = show;
	}

	

	public void ShowChaosBonusHeart( int heartNum, bool show)
	{
		m_chaosBonusHearts[heartNum].enabled = show;
	}



	public void ClearChaosBonusDisplay()
	{
		ShowChaosBonusText( false );
		// heartNum indexes m_chaosBonusHearts directly, so the clear assumes at least three
		// hearts, at indexes 0 to 2.
		ShowChaosBonusHeart( 0, false );
		ShowChaosBonusHeart( 1, false );
		ShowChaosBonusHeart( 2, false );
	}


	
	// Items grid //////////
	public void SetGridTouchable(bool touchable)
	{
		for(int i=0; i< m_items.Count; ++i)
		{
			m_items[i].SetTouchable(touchable);
		}	
	}

	

	public void SetGridVisible( bool visible)
	{
		for(int i=0; i< m_items.Count; ++i)
		{
			m_items[i].SetVisible( visible);
		}	
	}
	

	
	public void SetGridOpacity( float opacity)
	{
		for(int i=0; i< m_items.Count; ++i)
		{
			// Passing true also cancels any running dim animation on each item, so Item.Update
			// does not overwrite this opacity on the next frame.
			m_items[i].SetOpacity( opacity, true);
		}	
	}
	

	
	public void HideAllItemsExcept( int itemNum)
	{
		for(int i=0; i< m_items.Count; ++i)
		{
			// Only hides items. The kept item's visibility is left as it was, and an itemNum
			// outside the range hides every item.
			if(i!=itemNum) m_items[i].SetVisible(false);
		}	
	}
	

	
	// Level message //////////
	public void SetLevelMessage( string message, float timeLimit = 0f)
	{		
		m_levelText.text = message;
		m_levelText.enabled = true;

		// A limit of 0 hides the time-limit line. Otherwise the "#.#" format drops a trailing
		// zero, so 12.5 shows as 12.5 and 10 shows as 10.
		if(timeLimit == 0)
		{
			m_timeLimitText.enabled = false;
		}
		else
		{
			m_timeLimitText.enabled = true;
			m_timeLimitText.text = string.Format("Time Limit: {0} seconds", timeLimit.ToString("#.#"));
		}
	}



	public void SetTimeBonusText( int bonus)
	{		
		m_timeBonusText.text = bonus.ToString();
	}


	
	
	public void ClearLevelMessage()
	{
		m_levelText.enabled = false;
		m_timeLimitText.enabled = false;
	}
	


	
	// Status message //////////
	public void SetStatusMessage( string message)
	{		
		m_statusText.text = message;
		m_statusText.enabled = true;
	}

	
	
	public void ClearStatusMessage()
	{
		m_statusText.enabled = false;
	}
	


	
	// Score display //////////
	public void SetScoreDisplay( int score)
	{		
		// N0 adds the current culture's group separators and no decimals; for example, 12345 shows
		// as 12,345 under comma grouping.
		m_scoreText.text = score.ToString("N0");
	}

	

	
	// Life display //////////
	public void SetLives( int lives)
	{
		m_lifeIndicator.SetLives( lives );
	}
	public void AddLife()
	{
		m_lifeIndicator.AddLife();
	}
	public void MinusLife()
	{
		m_lifeIndicator.MinusLife();
	}


	
	// Timer //////////

	public void InitializeTimer( float inSeconds )
	{
		m_timer.InitializeTimer( inSeconds );
	}
	public void StartTimer()
	{
		m_timer.StartTimer();
	}
	public void StopTimer()
	{
		m_timer.StopTimer();
	}
	public float GetRemainingTime()
	{
		return m_timer.GetRemainingTime();
	}
	public float GetTotalTime()
	{
		return m_timer.GetTotalTime();
	}
	public void SetRemainingTime( float inTime )
	{
		m_timer.SetRemainingTime( inTime );
	}
	public void SetTimerVisible( bool visible)
	{
		m_timer.SetVisible( visible );
	}
	public void SetTimeBonusMode( bool inBool)
	{
		m_timer.SetTimeBonusMode( inBool );
		// The bonus text's visibility follows the timer's bonus mode; SetTimeBonusText only
		// changes its content.
		m_timeBonusText.enabled = inBool;
	}



	// Pause button //////////
	public void EnabledPauseButton( bool enabled)
	{
		m_pauseButton.SetActive( enabled);
	}
	

	// Multipliars ///
	public void ClearMultipliers()
	{
		m_multipliers.ClearMultipliers();
	}
	
	public void ActivateMultiplier( int num, int itemNum)
	{
		// Places multiplier num at the item's local x and y, which requires InitializeGrid to have
		// filled m_itemTransforms.
		m_multipliers.ActivateMultiplier( num, m_itemTransforms[itemNum].localPosition.x, m_itemTransforms[itemNum].localPosition.y);
	}

	public void SetMultiplierOpacity( float opacity)
	{
		m_multipliers.SetMultiplierOpacity(opacity);
	}


	///////////////////////////////////////////////////////////
	// interface control
	///////////////////////////////////////////////////////////

	public List< Item > InitializeGrid()
	{
		// Requires m_items to hold at least 25 entries. Each item receives its index as its item
		// number, this Interface for click callbacks, and color and shape index 0.
		for(int i=0; i< 25; ++i)
		{
			m_itemTransforms.Add( m_items[ i].transform );
			
			m_items[ i].Init( m_sharedData, i, this, false);
			m_items[i].SetColorIndex(0);
			m_items[i].SetShapeIndex(0);
		}
		return m_items;
	}



	public void InitializeRuleDisplay()
	{
		// hide them all to start
		for(int i=0; i < m_clickRuleIndicators.Length; ++i )
		{
			m_clickRuleIndicators[i].SetVisible( false ); 
			m_clickRuleIndicators[i].SetBlinkState( false );
		}
		
		for(int i=0; i < m_notClickRuleIndicators.Length; ++i )
		{
			m_notClickRuleIndicators[i].SetVisible( false ); 
			m_notClickRuleIndicators[i].SetBlinkState( false );
		}

		// show the right ones for this level
		int numIndicators=0;
		// A single counter numbers the click slots across both loops, so enabled colors fill slots
		// first and enabled shapes follow. For example, ClickColors true at 1 and 3 with
		// ClickShapes true at 0 gives slot 0 color 1, slot 1 color 3 and slot 2 shape 0. The array
		// needs one slot per enabled rule.
		for (int colorIndex=0; colorIndex < Globals.NumGameColors; ++colorIndex )
		{
			if( m_levelConditions.ClickColors[ colorIndex ] )
			{
				m_clickRuleIndicators[ numIndicators ].SetVisible( true ); 
				m_clickRuleIndicators[ numIndicators ].SetColor( m_sharedData.GetGameColor( colorIndex) );
				++numIndicators;
			}
		}
		for (int shapeIndex=0; shapeIndex < Globals.NumGameShapes; ++shapeIndex )
		{
			if( m_levelConditions.ClickShapes[ shapeIndex ] )
			{
				m_clickRuleIndicators[ numIndicators ].SetVisible( true ); 
				m_clickRuleIndicators[ numIndicators ].SetShape( m_sharedData.GetRuleShape( shapeIndex) );
				++numIndicators;
			}
		}
		
		
		// Not-click slots restart at 0 and use the same colors-then-shapes order, which
		// BlinkNotRulesForItem relies on to find the right slot.
		numIndicators=0;
		for (int colorIndex=0; colorIndex < Globals.NumGameColors; ++colorIndex )
		{
			if( m_levelConditions.NotClickColors[ colorIndex ] )
			{
				m_notClickRuleIndicators[ numIndicators ].SetVisible( true ); 
				m_notClickRuleIndicators[ numIndicators ].SetColor( m_sharedData.GetGameColor( colorIndex) );
				++numIndicators;
			}
		}
		for (int shapeIndex=0; shapeIndex < Globals.NumGameShapes; ++shapeIndex )
		{
			if( m_levelConditions.NotClickShapes[ shapeIndex ] )
			{
				m_notClickRuleIndicators[ numIndicators ].SetVisible( true ); 
				m_notClickRuleIndicators[ numIndicators ].SetShape( m_sharedData.GetRuleShape( shapeIndex) );
				++numIndicators;
			}
		}		
	}



	public void BlinkClickRuleNum( int ruleNum, bool blink)
	{
		// ruleNum is a slot index as assigned by InitializeRuleDisplay, not a color or shape
		// index.
		m_clickRuleIndicators[ ruleNum].SetBlinkState( blink );
	}



	public void BlinkNotRuleNum( int ruleNum, bool blink)
	{
		m_notClickRuleIndicators[ ruleNum].SetBlinkState( blink );
	}



	public void BlinkNotRulesForItem( int itemNum )
	{
		// blink the rule in the "NOT" rules to let player know they've completed a not rule successfully
		
		int numIndicators=0;
		// Counts every enabled not-click rule, matched or not, in the same order as
		// InitializeRuleDisplay so slot numbers line up. For example, with NotClickColors true at
		// 2 and NotClickShapes true at 1, an item with color 2 and shape 1 blinks slots 0 and 1,
		// while an item with color 0 and shape 1 blinks only slot 1.
		for (int colorIndex=0; colorIndex < Globals.NumGameColors; ++colorIndex )
		{
			if( m_levelConditions.NotClickColors[ colorIndex ] )
			{
				if( m_items[ itemNum ].GetColorIndex() == colorIndex )
				{
					m_notClickRuleIndicators[ numIndicators ].SetBlinkState( true );
				}
				++numIndicators;
					
			}
		}
		for (int shapeIndex=0; shapeIndex < Globals.NumGameShapes; ++shapeIndex )
		{
			if( m_levelConditions.NotClickShapes[ shapeIndex ] )
			{
				if( m_items[ itemNum ].GetShapeIndex() == shapeIndex )
				{
					m_notClickRuleIndicators[ numIndicators ].SetBlinkState( true );
				}
				++numIndicators;
			}
		}

	}


	
	public void SetRuleIndicatorsVisible( bool visible)
	{
		for(int i=0; i < m_clickRuleIndicators.Length; ++i )
		{
			m_clickRuleIndicators[i].SetBlinkState( false );
		}
		
		for(int i=0; i < m_notClickRuleIndicators.Length; ++i )
		{
			m_notClickRuleIndicators[i].SetBlinkState( false );
		}		
	}



	public void ResetRuleIndicatorBlinkStates()
	{
		// Clears blinking only on the not-click indicators set by BlinkNotRulesForItem; click
		// indicators keep their blink state.
		for(int i=0; i < m_notClickRuleIndicators.Length; ++i )
		{
			m_notClickRuleIndicators[i].SetBlinkState( false );
		}
	}


}
