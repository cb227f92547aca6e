/*
 * Drives the menu screens, showing one menu at a time and switching between them by fading the old
 * menu out and the new one in, with a shared pop-up and a back-navigation stack. Menus call
 * SetNextState or PopState to request a move. Update sees that the requested state differs from
 * the current one and fades out the current menu. When opacity reaches zero, ProcessNextState
 * fades in the new menu and makes it current. While no fade runs, Update forwards each frame to
 * the current menu's UpdateMenu, and choosing StartGame hides every menu, starts the background
 * fade and loads the game scene once that fade ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuSystem : MonoBehaviour
{
	public GameObject m_popUpRoot;
	public Text m_popUpMessageText;
	public Text m_popUpSmallMessageText;
	public Text m_popUpConfirmText;
	public Text m_popUpCancelText;

	/// <summary>
	/// Holds the states to return to: SetNextState pushes the state being left and PopState pops
	/// one as the next target.
	/// </summary>
	private Stack<Globals.MenuStates> m_navigationStack = new Stack<Globals.MenuStates>();
	/// <summary>
	/// Set by ShowPopup and invoked by PopupConfirmPress or PopupCancelPress; when null, the press
	/// only closes the pop-up.
	/// </summary>
	private PopupCallback m_popUpConfirmCallback;
	private PopupCallback m_popUpCancelCallback;
	private SharedData m_sharedData;
	private BackgroundScroller m_backgroundScroller;

	private BaseMenu m_mainMenu;
	private BaseMenu m_skillSelectMenu;
	private BaseMenu m_scoresMenu;
	private BaseMenu m_optionsMenu;
	private BaseMenu m_colorBlindMenu;
	private BaseMenu m_trackSelectMenu;
	private BaseMenu m_creditsMenu;
	private BaseMenu m_supportUsMenu;

	private Globals.MenuStates m_currentMenuState;
	/// <summary>
	/// The requested target state; whenever it differs from m_currentMenuState and no fade runs,
	/// Update begins the transition.
	/// </summary>
	private Globals.MenuStates m_nextMenuState;
	private BaseMenu m_currentBaseMenu;

	/// <summary>
	/// Seconds for one full fade; a transition is a fade-out followed by a fade-in, so about half a
	/// second in total.
	/// </summary>
	private const float c_fadeTime = 0.25f;
	private Text[] m_textToFade;
	private Image[] m_imagesToFade;
	private SpriteRenderer[] m_spritesToFade;
	private Globals.MenuFadingStates m_fadingState;
	private float m_currentFadeOpacity;

	/// <summary>
	/// Set when StartGame is processed; Update then polls the background scroller each frame and
	/// loads the game scene once it stops fading.
	/// </summary>
	private bool m_awaitingBackgroundFade;
	private bool m_popUpMode;
	public bool IsPopUpMode
	{
		get
		{
			return m_popUpMode;
		}
	}

	public Globals.MenuStates CurrentMenuState
	{
		get
		{
			return m_currentMenuState;
		}
	}

	public bool IsFading
	{
		get
		{
			return m_fadingState != Globals.MenuFadingStates.NotFading;
		}
	}

	public delegate void PopupCallback();

	/// <summary>
	/// Makes the main menu the first screen by hiding all menus, then showing the main menu and
	/// fading it in from zero. Needs a GameObject named Globals with SharedData, and all eight menu
	/// components on this object.
	/// </summary>
	private void Start()
	{
		GameObject globalObject = GameObject.Find("Globals");
		m_sharedData = globalObject.GetComponent<SharedData>();
		GetBaseMenuReferences();
		DisableAllMenus();
		m_popUpRoot.SetActive(false);

		m_currentMenuState = Globals.MenuStates.MainMenu;
		m_nextMenuState = Globals.MenuStates.MainMenu;
		m_navigationStack.Clear();
        m_navigationStack.Push(m_currentMenuState);

        m_fadingState = Globals.MenuFadingStates.NotFading;
		m_backgroundScroller = GetComponent<BackgroundScroller>();

		m_currentBaseMenu = GetBaseMenuForState(m_currentMenuState);
		m_currentBaseMenu.ShowMenu();
		StartMenuFade(true, m_mainMenu.MenuGameObject);
	}

	private void Update()
	{
		if (m_fadingState != Globals.MenuFadingStates.NotFading)
		{
			switch (m_fadingState)
			{
				case Globals.MenuFadingStates.FadingOut:
				{
					// Opacity moves by deltaTime/0.25 per frame; at 60 frames per second each step
					// is about 0.067, so a fade lasts about 15 frames.
					m_currentFadeOpacity -= Time.deltaTime / c_fadeTime;
					// At zero the old menu is fully hidden, so ProcessNextState switches to the
					// next state and starts its fade-in in this same frame.
					if (m_currentFadeOpacity < 0.0f)
					{
						m_currentFadeOpacity = 0.0f;
						m_fadingState = Globals.MenuFadingStates.NotFading;

						ProcessNextState();
					}
				}
				break;

				case Globals.MenuFadingStates.FadingIn:
				{
					m_currentFadeOpacity += Time.deltaTime /c_fadeTime;
					if (m_currentFadeOpacity > 1.0f)
					{
						m_currentFadeOpacity = 1.0f;
						m_fadingState = Globals.MenuFadingStates.NotFading;
					}
				}
				break;
			}

			// After ProcessNextState this applies to the newly gathered components of the incoming
			// menu, which start at opacity zero.
			SetMenuFadeOpacities(m_currentFadeOpacity);
		}
		
		if (m_fadingState == Globals.MenuFadingStates.NotFading)
		{
			// A pending request starts the fade-out of the menu for the current state; the new
			// state is applied only when that fade ends.
			if (m_nextMenuState != m_currentMenuState)
			{
				switch (m_currentMenuState)
				{
					case Globals.MenuStates.MainMenu:
					{
						StartMenuFade(false, m_mainMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.SkillSelectMenu:
					{
						StartMenuFade(false, m_skillSelectMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.ScoresMenu:
					{
						StartMenuFade(false, m_scoresMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.OptionsMenu:
					{
						StartMenuFade(false, m_optionsMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.ColorblindMenu:
					{
						StartMenuFade(false, m_colorBlindMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.TrackSelectMenu:
					{
						StartMenuFade(false, m_trackSelectMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.CreditsMenu:
					{
						StartMenuFade(false, m_creditsMenu.MenuGameObject);
					}
					break;

					case Globals.MenuStates.SupportUsMenu:
					{
						StartMenuFade(false, m_supportUsMenu.MenuGameObject);
					}
					break;
				}
			}
			else
			{
				// For StartGame no menu exists, so the lookup yields null and nothing is updated.
				m_currentBaseMenu = GetBaseMenuForState(m_currentMenuState);
				if (m_currentBaseMenu != null)
				{
					m_currentBaseMenu.UpdateMenu();
				}
			}
		}
		
		if (m_awaitingBackgroundFade == true &&
			m_backgroundScroller.IsFading() == false)
		{
			// We're done waiting for the fade to clear.
			SceneManager.LoadScene("Game");
		}
	}

	/// <summary>
	/// Shows a message with neither confirm nor cancel text, so the pop-up stays until
	/// CloseNonCancellablePopup is called. The current menu is hidden meanwhile, and stored
	/// callbacks are left unchanged.
	/// </summary>
	public void ShowNonCancellablePopup(string message)
	{
		m_popUpMessageText.gameObject.SetActive(true);
		m_popUpSmallMessageText.gameObject.SetActive(false);
		m_popUpMessageText.text = message;
		m_popUpConfirmText.enabled = false;
		m_popUpCancelText.enabled = false;
		m_popUpRoot.SetActive(true);
		m_popUpMode = true;

		m_currentBaseMenu.SetGameObjectActive(false);
	}

	public void CloseNonCancellablePopup()
	{
		m_popUpRoot.SetActive(false);
		m_popUpMode = false;
		m_currentBaseMenu.SetGameObjectActive(true);
	}

	/// <summary>
	/// Shows the pop-up and hides the current menu until confirm or cancel is pressed. A null or
	/// empty cancelText hides the cancel option, and smallMessageText picks which of the two
	/// message texts is shown.
	/// </summary>
	public void ShowPopup(string message, string confirmText, string cancelText = null, PopupCallback confirmCallback = null, PopupCallback cancelCallback = null, bool smallMessageText = false)
	{
		if (smallMessageText == true)
		{
			m_popUpMessageText.gameObject.SetActive(false);
			m_popUpSmallMessageText.gameObject.SetActive(true);
			m_popUpSmallMessageText.text = message;
		}
		else
		{
			m_popUpMessageText.gameObject.SetActive(true);
			m_popUpSmallMessageText.gameObject.SetActive(false);
			m_popUpMessageText.text = message;
		}
		m_popUpConfirmText.text = confirmText;
		m_popUpCancelText.text = cancelText;

		m_popUpConfirmText.enabled = true;
		if (String.IsNullOrEmpty(cancelText))
		{
			m_popUpCancelText.enabled = false;
		}
		else
		{
			m_popUpCancelText.enabled = true;
		}

		m_popUpConfirmCallback = confirmCallback;
		m_popUpCancelCallback = cancelCallback;
		m_popUpRoot.SetActive(true);
		m_popUpMode = true;

		m_currentBaseMenu.SetGameObjectActive(false);
	}

	/// <summary>
	/// The callback runs after the pop-up closes, so a callback may open another pop-up.
	/// </summary>
	public void PopupConfirmPress()
	{
		m_popUpRoot.SetActive(false);
		m_popUpMode = false;
		m_currentBaseMenu.SetGameObjectActive(true);

		if (m_popUpConfirmCallback != null)
		{
			m_popUpConfirmCallback();
		}
	}

	public void PopupCancelPress()
	{
		m_popUpRoot.SetActive(false);
		m_popUpMode = false;
		m_currentBaseMenu.SetGameObjectActive(true);

		if (m_popUpCancelCallback != null)
		{
			m_popUpCancelCallback();
		}
	}

	/// <summary>
	/// Requests a move to nextState and remembers the current state for PopState. With
	/// clearNavigationStack the stack is emptied first, so afterwards it holds just the state being
	/// left. Requests made during a fade are dropped.
	/// </summary>
	public void SetNextState(Globals.MenuStates nextState, bool clearNavigationStack=false)
	{
		if (m_fadingState != Globals.MenuFadingStates.NotFading)
		{
			// Ignore it, we're in the middle of a transition.
			// In most cases, multiple button presses are accidental.
			return;
		}

		if (clearNavigationStack == true)
		{
			m_navigationStack.Clear();
		}

        m_navigationStack.Push(m_currentMenuState);
		m_nextMenuState = nextState;
	}

	public void PopState()
	{
		if (m_fadingState != Globals.MenuFadingStates.NotFading)
		{
			// Ignore it, we're in the middle of a transition.
			// In most cases, multiple button presses are accidental.
			return;
		}

		// Targets the state pushed by the most recent SetNextState; the switch happens on the next
		// Update that is not fading.
		m_nextMenuState = m_navigationStack.Pop();
	}

	/// <summary>
	/// Menu sounds are silent while a pop-up is open or a fade runs. The PopUp variants below only
	/// check for fading, so pop-up buttons still make sounds.
	/// </summary>
	public void PlaySelectSound()
	{
		if (IsPopUpMode == true ||
			IsFading == true)
		{
			return;
		}
		
		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
	}

	public void PlayBigSelectSound()
	{
		if (IsPopUpMode == true ||
			IsFading == true)
		{
			return;
		}

		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuBigSelect);
	}

	public void PlayBackSound()
	{
		if (IsPopUpMode == true ||
			IsFading == true)
		{
			return;
		}
		
		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuBack);
	}

	public void PopUpPlaySelectSound()
	{
		if (IsFading == true)
		{
			return;
		}

		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
	}

	public void PopUpPlayBigSelectSound()
	{
		if (IsFading == true)
		{
			return;
		}

		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuBigSelect);
	}

	public void PopUpPlayBackSound()
	{
		if (IsFading == true)
		{
			return;
		}
		
		m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuBack);
	}

	/// <summary>
	/// Every menu is a component on this same object; DisableAllMenus and the fades assume all
	/// eight are present.
	/// </summary>
	private void GetBaseMenuReferences()
	{
		m_mainMenu = GetComponent<MainMenu>();
		m_skillSelectMenu = GetComponent<SkillSelectMenu>();
		m_scoresMenu = GetComponent<ScoresMenu>();
		m_optionsMenu = GetComponent<OptionsMenu>();
		m_colorBlindMenu = GetComponent<ColorblindMenu>();
		m_trackSelectMenu = GetComponent<TrackSelectMenu>();
		m_creditsMenu = GetComponent<CreditsMenu>();
		m_supportUsMenu = GetComponent<SupportUsMenu>();
	}

	/// <summary>
	/// Called when a fade-out finishes. For a menu state it starts that menu's fade-in; for
	/// StartGame it hides all menus and starts the background fade. In both cases it then makes the
	/// target current, and resets and shows its menu if it has one.
	/// </summary>
	private void ProcessNextState()
	{
		switch (m_nextMenuState)
		{
			case Globals.MenuStates.MainMenu:
			{
				StartMenuFade(true, m_mainMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.SkillSelectMenu:
			{
				StartMenuFade(true, m_skillSelectMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.ScoresMenu:
			{
				StartMenuFade(true, m_scoresMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.OptionsMenu:
			{
				StartMenuFade(true, m_optionsMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.ColorblindMenu:
			{
				StartMenuFade(true, m_colorBlindMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.TrackSelectMenu:
			{
				StartMenuFade(true, m_trackSelectMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.CreditsMenu:
			{
				StartMenuFade(true, m_creditsMenu.MenuGameObject);
			}
			break;

			case Globals.MenuStates.SupportUsMenu:
			{
				StartMenuFade(true, m_supportUsMenu.MenuGameObject);
			}
			break;
			
			case Globals.MenuStates.StartGame:
			{
				DisableAllMenus();
				m_awaitingBackgroundFade = true;
				m_backgroundScroller.StartFade();
			}
			break;
		}
		
		m_currentMenuState = m_nextMenuState;
		m_currentBaseMenu = GetBaseMenuForState(m_currentMenuState);
		if (m_currentBaseMenu != null)
		{
			m_currentBaseMenu.Reset();
			m_currentBaseMenu.ShowMenu();
		}
	}

	private void DisableAllMenus()
	{
		m_mainMenu.MenuGameObject.SetActive(false);
		m_skillSelectMenu.MenuGameObject.SetActive(false);
		m_scoresMenu.MenuGameObject.SetActive(false);
		m_optionsMenu.MenuGameObject.SetActive(false);
		m_colorBlindMenu.MenuGameObject.SetActive(false);
		m_trackSelectMenu.MenuGameObject.SetActive(false);
		m_creditsMenu.MenuGameObject.SetActive(false);
		m_supportUsMenu.MenuGameObject.SetActive(false);
	}

	/// <summary>
	/// Maps a state to its menu component; states without a menu, such as StartGame, give null,
	/// which callers check.
	/// </summary>
	private BaseMenu GetBaseMenuForState(Globals.MenuStates state)
	{
		BaseMenu baseMenu = null;
		switch (state)
		{
			case Globals.MenuStates.MainMenu:
			{
				baseMenu = m_mainMenu;
				break;
			}

			case Globals.MenuStates.ScoresMenu:
			{
				baseMenu = m_scoresMenu;
				break;
			}

			case Globals.MenuStates.SkillSelectMenu:
			{
				baseMenu = m_skillSelectMenu;
				break;
			}

			case Globals.MenuStates.OptionsMenu:
			{
				baseMenu = m_optionsMenu;
				break;
			}
			
			case Globals.MenuStates.ColorblindMenu:
			{
				baseMenu = m_colorBlindMenu;
				break;
			}

			case Globals.MenuStates.TrackSelectMenu:
			{
				baseMenu = m_trackSelectMenu;
				break;
			}

			case Globals.MenuStates.CreditsMenu:
			{
				baseMenu = m_creditsMenu;
				break;
			}

			case Globals.MenuStates.SupportUsMenu:
			{
				baseMenu = m_supportUsMenu;
				break;
			}

			default:
			{
				break;
			}
		}

		return(baseMenu);
	}

	/// <summary>
	/// Fading in hides all menus and activates only the target before gathering components, since
	/// GetComponentsInChildren skips inactive objects by default. The target then starts at zero
	/// opacity, while fading out starts at full opacity.
	/// </summary>
	private void StartMenuFade(bool fadeIn, GameObject gameObjectToFade)
	{
		if (fadeIn == true)
		{
			DisableAllMenus();
			gameObjectToFade.SetActive(true);
			m_currentFadeOpacity = 0.0f;
			m_fadingState = Globals.MenuFadingStates.FadingIn;
		}
		else
		{
			m_currentFadeOpacity = 1.0f;
			m_fadingState = Globals.MenuFadingStates.FadingOut;
		}

		m_textToFade = gameObjectToFade.GetComponentsInChildren<Text>();
		m_imagesToFade = gameObjectToFade.GetComponentsInChildren<Image>();
		m_spritesToFade = gameObjectToFade.GetComponentsInChildren<SpriteRenderer>();
		SetMenuFadeOpacities(m_currentFadeOpacity);
	}

	/// <summary>
	/// Color is a struct, so each colour is copied, given the new alpha and written back; the other
	/// channels keep their values.
	/// </summary>
	private void SetMenuFadeOpacities(float inOpacity)
	{
		for (int i = 0; i < m_textToFade.Length; ++i)
		{
			Color color = m_textToFade[i].color;
			color.a = inOpacity;
			m_textToFade[i].color = color;
		}

		for (int i = 0; i < m_imagesToFade.Length; ++i)
		{
			Color color = m_imagesToFade[i].color;
			color.a = inOpacity;
			m_imagesToFade[i].color = color;
		}

		for (int i = 0; i < m_spritesToFade.Length; ++i)
		{
			Color color = m_spritesToFade[i].color;
			color.a = inOpacity;
			m_spritesToFade[i].color = color;
		}
	}
}
