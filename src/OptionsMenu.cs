/*
 * Options screen where the volume sliders apply changes to the audio object at once and mark the
 * settings dirty. Leaving by back, track select or colorblind saves shared data only if a volume
 * changed. Reset actions go through a confirm pop-up from MenuSystem, and button handlers ignore
 * input while a pop-up is open or a fade runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : BaseMenu
{
	public Slider m_musicSlider;
	public Slider m_effectsSlider;
	public Button m_trackSelectButton;
	public Button m_colorblindButton;
	public Button m_resetScoresButton;
	public Button m_resetTutorialsButton;
	private bool m_volumeDirty;
	private float m_previousEffectsVolume;

	protected override void Start()
	{
		base.Start();
		// In the free version the track select button is hidden and the buttons below it each move
		// up one slot. Each line reads a position before the next line overwrites it, so the order
		// matters.
		if (m_sharedData.FreeVersion == true)
		{
			// Hide the "Edit Tracks" button for free version.
			m_trackSelectButton.gameObject.SetActive(false);

			// Update button positions.
			m_resetTutorialsButton.gameObject.transform.position = m_resetScoresButton.gameObject.transform.position;
			m_resetScoresButton.gameObject.transform.position = m_colorblindButton.gameObject.transform.position;
			m_colorblindButton.gameObject.transform.position = m_trackSelectButton.gameObject.transform.position;
		}
	}

	private void Update()
	{
		// Play a sound a effect when the user finishes changing the slider.
		if (Input.GetMouseButtonDown(0) ||
			(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
		{
			// The effects value is captured on press so the release can tell whether the drag
			// changed it; an unchanged value plays no sound.
			m_previousEffectsVolume = m_effectsSlider.value;
		}
		
		if (Input.GetMouseButtonUp(0) ||
			(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
		{
			if (m_previousEffectsVolume != m_effectsSlider.value)
			{
				m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
			}
		}
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		m_volumeDirty = false;
		m_musicSlider.value = m_sharedData.MusicVolume;
		m_effectsSlider.value = m_sharedData.EffectsVolume;
	}

	protected override void ExternalBackPress()
	{
		// With a pop-up open on this screen, back acts as the pop-up's cancel; otherwise it leaves
		// the screen when no fade runs.
		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.OptionsMenu &&
			m_menuSystem.IsPopUpMode == true)
		{
			base.ExternalBackPress();
			m_menuSystem.PopupCancelPress();
			return;
		}

		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.OptionsMenu &&
			m_menuSystem.IsFading == false)
		{
			base.ExternalBackPress();
			BackPress();
		}
	}

	public void BackPress()
	{
		if (m_menuSystem.IsPopUpMode == true ||
			m_menuSystem.IsFading == true)
		{
			return;
		}

		m_menuSystem.PopState();
		if (m_volumeDirty == true)
		{
			m_sharedData.Save();
		}
	}

	public void TrackSelectPress()
	{
		if (m_menuSystem.IsPopUpMode == true ||
			m_menuSystem.IsFading == true)
		{
			return;
		}

		m_menuSystem.SetNextState(Globals.MenuStates.TrackSelectMenu);
		if (m_volumeDirty == true)
		{
			m_sharedData.Save();
		}
	}

	public void ColorblindPress()
	{
		if (m_menuSystem.IsPopUpMode == true ||
			m_menuSystem.IsFading == true)
		{
			return;
		}

		m_menuSystem.SetNextState(Globals.MenuStates.ColorblindMenu);
		if (m_volumeDirty == true)
		{
			m_sharedData.Save();
		}
	}

	public void ResetTutorials()
	{
		if (m_menuSystem.IsPopUpMode == true ||
			m_menuSystem.IsFading == true)
		{
			return;
		}
		// Yes closes the pop-up and then calls ConfirmResetTutorials; No has no callback and only
		// closes it.
		m_menuSystem.ShowPopup("Reset Tutorials?", "Yes", "No", ConfirmResetTutorials, null);
	}

	public void ResetScores()
	{
		if (m_menuSystem.IsPopUpMode == true ||
			m_menuSystem.IsFading == true)
		{
			return;
		}
		m_menuSystem.ShowPopup("Clear Scores?", "Yes", "No", ConfirmResetScores, null);
	}

	public void ConfirmResetScores()
	{
		m_sharedData.ResetScores();
	}

	public void ConfirmResetTutorials()
	{
		m_sharedData.ResetTutorials();
	}

	public void MusicVolumeChanged(float volume)
	{
		m_volumeDirty = true;
		m_sharedData.AudioObject.SetMusicVolume(volume);
	}

	public void EffectsVolumeChanged(float volume)
	{
		m_volumeDirty = true;
		m_sharedData.AudioObject.SetEffectsVolume(volume);
	}
}
