using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Local high-score table chosen by mode and skill toggles. Chaos has no skill choice, so the skill
/// toggles are cleared and locked for it. Online scores go through the Steam overlay.
/// </summary>
public class ScoresMenu : BaseMenu
{
	public Text[] m_scoreTexts;
	public GameObject m_modeToggleParent;
	public GameObject m_skillToggleParent;
	public Toggle m_modeStandard;
	public Toggle m_modeSpeed;
	public Toggle m_modeChaos;
	public Toggle m_skillNormal;
	public Toggle m_skillAdvanced;
	public Toggle m_skillExpert;
	public ToggleGroup m_skillGroup;
	public GameObject m_previousScoreObject;
	public GameObject m_globalScoresObject;
	private Globals.SkillLevels m_lastSelectedSkill;
	private Globals.ApplicationMode m_lastSelectedMode;
	private bool m_playSound;
	private bool m_playedSoundThisFrame;
	private Text m_previousScoreText;

	protected override void Start()
	{
		base.Start();
		m_previousScoreText = m_previousScoreObject.GetComponentInChildren<Text>();
		if (m_sharedData.FreeVersion == true)
		{
			// Move skill parent to middle, since the mode toggles are hidden.
			Vector3 position = m_skillToggleParent.transform.localPosition;
			// A fixed local x for when the mode toggles are hidden, tied to the scene layout.
			position.x = -147.0f;
			m_skillToggleParent.transform.localPosition = position;

			// Remove the mode buttons from the display.
			m_modeToggleParent.SetActive(false);
		}

		if (m_sharedData.SteamManager.IsSteamPlatform() == false)
		{
			// Disable global scores butotn
			m_globalScoresObject.SetActive(false);
		}
	}

	protected void LateUpdate()
	{
		// Runs after every Update, so the once-per-frame sound guard resets each frame.
		m_playedSoundThisFrame = false;
	}

	public override void Reset()
	{
		// Sound stays off while the toggles are restored, so showing the page makes no clicks.
		m_playSound = false;
		m_lastSelectedMode = m_sharedData.LastMode;
		m_lastSelectedSkill = m_sharedData.LastSkill;

		// Enable the skill toggles to restore their values.
		EnableSkillToggles(true);
		switch (m_lastSelectedSkill)
		{
			case Globals.SkillLevels.Normal:
			{
				OnNormal();
				m_skillNormal.isOn = true;
				break;
			}
			
			case Globals.SkillLevels.Advanced:
			{
				OnAdvanced();
				m_skillAdvanced.isOn = true;
				break;
			}
			
			case Globals.SkillLevels.Expert:
			{
				OnExpert();
				m_skillExpert.isOn = true;
				break;
			}
		}

		switch (m_lastSelectedMode)
		{
			case Globals.ApplicationMode.Standard:
			{
				OnStandard();
				m_modeStandard.isOn = true;
				break;
			}

			case Globals.ApplicationMode.Speed:
			{
				OnSpeed();
				m_modeSpeed.isOn = true;
				break;
			}

			case Globals.ApplicationMode.Chaos:
			{
				OnChaos();
				m_modeChaos.isOn = true;
				break;
			}
		}

		m_playSound = true;
	}
	
	protected override void ExternalBackPress()
	{
		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.ScoresMenu)
		{
			base.ExternalBackPress();
			BackButtonPress();
		}
	}

	public void BackButtonPress()
	{
		m_menuSystem.PopState();
	}

	public void OnStandard()
	{
		PlayClickSound();

		m_lastSelectedMode = Globals.ApplicationMode.Standard;
		UpdateScores();
		EnableSkillToggles(true);  // skill mode now valid
	}

	public void OnSpeed()
	{
		PlayClickSound();

		m_lastSelectedMode = Globals.ApplicationMode.Speed;
		UpdateScores();
		EnableSkillToggles(true);  // skill mode now valid
	}

	public void OnChaos()
	{
		PlayClickSound();

		m_lastSelectedMode = Globals.ApplicationMode.Chaos;
		UpdateScores();
		EnableSkillToggles(false);  // skill mode now invalid
	}

	public void OnNormal()
	{
		PlayClickSound();

		m_lastSelectedSkill = Globals.SkillLevels.Normal;
		UpdateScores();
	}

	public void OnAdvanced()
	{
		PlayClickSound();

		m_lastSelectedSkill = Globals.SkillLevels.Advanced;
		UpdateScores();
	}

	public void OnExpert()
	{
		PlayClickSound();

		m_lastSelectedSkill = Globals.SkillLevels.Expert;
		UpdateScores();
	}

	private void UpdateScores()
	{
		// Update the previous score.
		if (m_lastSelectedMode == m_sharedData.LastMode &&
			m_lastSelectedSkill == m_sharedData.LastSkill &&
			m_sharedData.PlayedAGameThisSession == true)
		{
			// The previous score is shown only if this session's last game matches the selected
			// mode and skill.
			m_previousScoreText.text = "Previous: " + m_sharedData.LastScore.ToString("N0");
		}
		else
		{
			m_previousScoreText.text = "Previous:";
		}

		// Load scores to update.
		for (int i = 0; i < m_scoreTexts.Length; ++i)
		{
			m_scoreTexts[i].text = "";
		}

		List<int> scores = m_sharedData.GetHighScores(m_lastSelectedMode, m_lastSelectedSkill);
		bool didHighlightLatest = false;
		for (int i = 0; i < scores.Count; ++i)
		{
			// Assumes GetHighScores returns no more entries than there are score texts; extra
			// entries would index past the array.
			m_scoreTexts[i].text = scores[i].ToString("N0");
			// Only the first entry equal to the last score is highlighted, so duplicate scores
			// mark just one row.
			if (m_lastSelectedMode == m_sharedData.LastMode &&
				m_lastSelectedSkill == m_sharedData.LastSkill &&
				scores[i] == m_sharedData.LastScore &&
				didHighlightLatest == false &&
				m_sharedData.PlayedAGameThisSession == true)
			{
				didHighlightLatest = true;
				m_scoreTexts[i].color = new Color(0.0f, 1.0f, 1.0f);
			}
			else
			{
				m_scoreTexts[i].color = Color.white;
			}
		}
	}

	public void OnGlobalScores()
	{
		if (m_sharedData.SteamManager.IsSteamPlatform() == true)
		{
			m_sharedData.SteamManager.ShowLeaderboardInOverlay(m_lastSelectedMode, m_lastSelectedSkill);
		}
	}

	private void PlayClickSound()
	{
		// The toggles play a sound effect, but we don't want to play the same one twice.
		// Since this is initialized to false, the sound effect won't play when populated
		// the screen when it's first shown.

		// HACK: the scroller bubbles up an extra click that we need to ignore.
		if (m_playSound == true && m_playedSoundThisFrame == false)
		{
			m_playedSoundThisFrame = true;
			m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuSelect);
		}
	}

	private void EnableSkillToggles(bool enable)
	{
		// Temporarily allow turning off toggles so that we can hide the values.
		// This has to be done in a specific order, so we set the value first,
		// then disable the toggles, and then reenable the allowSwitchOff.
		if (enable == true)
		{
			// Switch-off is disabled before re-selecting the saved skill, so the group always ends
			// with one toggle on.
			m_skillGroup.allowSwitchOff = false;
			switch (m_lastSelectedSkill)
			{
				case Globals.SkillLevels.Normal:
				{
					m_skillNormal.isOn = true;
					break;
				}

				case Globals.SkillLevels.Advanced:
				{
					m_skillAdvanced.isOn = true;
					break;
				}

				case Globals.SkillLevels.Expert:
				{
					m_skillExpert.isOn = true;
					break;
				}
			}
		}
		else
		{
			m_skillGroup.allowSwitchOff = true;
			m_skillNormal.isOn = false;
			m_skillAdvanced.isOn = false;
			m_skillExpert.isOn = false;
		}

		m_skillNormal.interactable = enable;
		m_skillAdvanced.interactable = enable;
		m_skillExpert.interactable = enable;
	}
}
