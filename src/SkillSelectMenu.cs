/*
 * Skill choice screen that starts a game: each skill button stores the chosen level in shared data
 * and requests StartGame. MenuSystem turns that request into hiding the menus and loading the game
 * scene, and Advanced and Expert are locked until the tutorial is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillSelectMenu : BaseMenu
{
	public Button m_normalButton;
	public Button m_advancedButton;
	public Button m_expertButton;
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		if (m_sharedData.DidTutorial == false)
		{
			m_advancedButton.interactable = false;
			m_expertButton.interactable = false;
		}
	}

	protected override void ExternalBackPress()
	{
		if (m_menuSystem.CurrentMenuState == Globals.MenuStates.SkillSelectMenu &&
			m_menuSystem.IsFading == false)
		{
			base.ExternalBackPress();
			BackButtonPress();
		}
	}

	public void BackButtonPress()
	{
		if (m_menuSystem.IsFading == true)
		{
			return;
		}

		m_menuSystem.PopState();
	}

	public void NormalPress()
	{
		// Checked before SetSkillLevel, so a press during a fade changes neither the stored skill
		// nor the state.
		if (m_menuSystem.IsFading == true)
		{
			return;
		}

		m_sharedData.SetSkillLevel(Globals.SkillLevels.Normal);
		m_menuSystem.SetNextState(Globals.MenuStates.StartGame);
	}

	public void AdvancedPress()
	{
		if (m_menuSystem.IsFading == true)
		{
			return;
		}

		m_sharedData.SetSkillLevel(Globals.SkillLevels.Advanced);
		m_menuSystem.SetNextState(Globals.MenuStates.StartGame);
	}

	public void ExpertPress()
	{
		if (m_menuSystem.IsFading == true)
		{
			return;
		}

		m_sharedData.SetSkillLevel(Globals.SkillLevels.Expert);
		m_menuSystem.SetNextState(Globals.MenuStates.StartGame);
	}
}
