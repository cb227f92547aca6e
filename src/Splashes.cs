/*
 * Plays the startup splash sequence: it fades one logo in, holds it, fades it out and fades the
 * background to black, then does the same for a second logo and loads the MainMenu scene. NextStep
 * advances a step counter and starts either a timed hold or an opacity fade. Update counts the
 * timer down and moves the fade opacity, calling NextStep whenever either finishes, so each step
 * starts the next. Nothing advances until Unity's own splash screen has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;


public class Splashes : MonoBehaviour
{
	public GameObject QuaveVo;
	public GameObject Pelteza;

	/// <summary>
	/// Seconds left in a timed step; it only counts down while positive, so zero means no hold is
	/// running.
	/// </summary>
	private float m_timer;
	private int m_step;

	private const float c_fadeTime = 0.25f;
	private const float c_MGTime = 2.0f;
	private const float c_PeltezaTime = 2.0f;

	/// <summary>
	/// Components under the object being faded, gathered by StartGameObjectFade and written by
	/// SetGameObjectFadeOpacities.
	/// </summary>
	private Text[] m_textToFade;
	private Image[] m_imagesToFade;
	private SpriteRenderer[] m_spritesToFade;

	private Globals.MenuFadingStates m_fadingState;

	private float m_currentFadeOpacity;

	#region MonoBehaviour Functions
	
	// Use this for initialization
	void Start()
	{
		m_step = 0;
		m_timer = 0.0f;
		m_fadingState = Globals.MenuFadingStates.NotFading;

		// Keeps the second logo hidden until step 5 fades it in.
		Pelteza.SetActive(false);

		// Starts step 1's fade-in at opacity 0; Update leaves it there until the built-in splash
		// screen is done.
		this.NextStep();
	}
	
	void Update()
	{
		if (!SplashScreen.isFinished)
		{
			return;
		}


		if (m_timer > 0.0f)
		{
			m_timer -= Time.deltaTime;
			if (m_timer <= 0.0f)
			{
				this.NextStep();
			}
			else
			{
				DoUpdate();
			}
		}

		if (m_fadingState != Globals.MenuFadingStates.NotFading)
		{
			switch (m_fadingState)
			{
			case Globals.MenuFadingStates.FadingOut:
				{
					// Opacity changes by deltaTime/0.25 per frame, so a full fade takes a quarter
					// second, about 15 frames at 60 fps.
					m_currentFadeOpacity -= Time.deltaTime/c_fadeTime;
					if (m_currentFadeOpacity < 0.0f)
					{
						m_currentFadeOpacity = 0.0f;
						m_fadingState = Globals.MenuFadingStates.NotFading;

						this.NextStep();
					}
				}
				break;
			case Globals.MenuFadingStates.FadingIn:
				{
					m_currentFadeOpacity += Time.deltaTime/c_fadeTime;
					if (m_currentFadeOpacity > 1.0f)
					{
						m_currentFadeOpacity = 1.0f;
						m_fadingState = Globals.MenuFadingStates.NotFading;

						this.NextStep();
					}
				}
				break;
			}
			SetGameObjectFadeOpacities(m_currentFadeOpacity);
		}
	}
	
	#endregion

	#region Public Interface

	public void URLPress()
	{
		Application.OpenURL("http://music-studio.example");
	}


	#endregion
	
	//--------------------------------------------------------------
	private void DoUpdate()
	{
		float normalizedTime;
		switch (m_step)
		{
		// The timer runs from 0.25 down to 0, so the background goes from white to black; after
		// 0.1 s the timer is 0.15 and the colour is 0.6 grey.
		case 4:
			// black fade
			normalizedTime = (m_timer)/c_fadeTime;
			Camera.main.backgroundColor = new Color(normalizedTime, normalizedTime, normalizedTime);
			break;
		}
	}
	
	private void NextStep()
	{
		// internal state changes
		++m_step;
		switch (m_step)
		{
		case 1:
			// fade in logo
			this.StartGameObjectFade(true, QuaveVo);
			break;
		case 2:
			// hold logo
			m_timer = c_MGTime;
			break;
		case 3:
			// fade out logo
			this.StartGameObjectFade(false, QuaveVo);
			break;
		case 4:
			// blackout
			QuaveVo.SetActive(false);
			// Step 4 has no fade, so only the timer and DoUpdate drive it, and NextStep runs when
			// the timer expires.
			m_timer = c_fadeTime;
			break;
		case 5:
			// black fade to pelteza
			Camera.main.backgroundColor = new Color(0.0f, 0.0f, 0.0f);
			this.StartGameObjectFade(true, Pelteza);
			break;
		case 6:
			// hold logo
			m_timer = c_PeltezaTime;
			break;
		case 7:
			// fade out logo
			this.StartGameObjectFade(false, Pelteza);
			break;
		case 8:
			// load the actual main menu
			UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
			break;
		}
	}

	/// <summary>
	/// Only a fade-in activates the object; a fade-out leaves it active at opacity 0. The component
	/// arrays are refreshed here before the first opacity write, and Update continues that write
	/// each frame.
	/// </summary>
	private void StartGameObjectFade(bool fadeIn, GameObject gameObjectToFade)
	{
		// activate/deactivate the game objects now,
		// but fade their opacity until finished
		if (fadeIn)
		{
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
		SetGameObjectFadeOpacities(m_currentFadeOpacity);
	}
	
	private void SetGameObjectFadeOpacities(float inOpacity)
	{
		int i;
		
		// Only alpha changes; each colour's RGB is kept.
		for (i = 0; i < m_textToFade.Length; ++i)
		{
			Color color = m_textToFade[i].color;
			color.a = inOpacity;
			m_textToFade[i].color = color;
		}
		
		for (i = 0; i < m_imagesToFade.Length; ++i)
		{
			Color color = m_imagesToFade[i].color;
			color.a = inOpacity;
			m_imagesToFade[i].color = color;
		}
		
		for (i = 0; i < m_spritesToFade.Length; ++i)
		{
			Color color = m_spritesToFade[i].color;
			color.a = inOpacity;
			m_spritesToFade[i].color = color;
		}
	}
}
