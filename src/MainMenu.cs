/*
 * Main menu. Start adapts the visible buttons to the free version and to whether SteamManager
 * reports a Steam platform. ShowMenu locks the speed and chaos modes until the tutorial is done,
 * and each press handler sets the application mode or the next MenuSystem state. Every press
 * handler except ConfirmGetTheApp and ConfirmIAPNotInitialized does nothing while a popup is shown
 * or a fade runs. Update watches the Steam client connection and shows one popup for each loss and
 * each restore.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : BaseMenu
{
    public Button m_standardButton;
    public Button m_speedButton;
    public Button m_chaosButton;
    public Button m_supportUsButton;
    public Button m_exitButton;
    public Button m_getAppButton;

    protected override void Start()
    {
        base.Start();

        // free version gets a restricted menu
        if (m_sharedData.FreeVersion)
        {
            // The free version keeps only the standard mode, relabelled Play, plus a button that
            // opens an external page.
            m_standardButton.GetComponentInChildren<Text>().text = "Play";
            m_getAppButton.gameObject.SetActive(true);
            m_speedButton.gameObject.SetActive(false);
            m_chaosButton.gameObject.SetActive(false);
            m_supportUsButton.gameObject.SetActive(false);
        }

        // This block runs after the free-version block, so it decides the final state of the
        // support button on every platform.
        if (m_sharedData.SteamManager.IsSteamPlatform())
        {
            m_supportUsButton.gameObject.SetActive(false);
            m_exitButton.gameObject.SetActive(true);
        }
        else
        {
            m_supportUsButton.gameObject.SetActive(true);
            m_exitButton.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (m_sharedData.SteamManager.IsSteamPlatform())
        {
            // SteamInvalidFlag latches the last reported state, so each popup appears once per
            // change rather than every frame. A valid-to-invalid change shows the loss message and
            // sets the flag, and the next valid frame shows the restore message and clears it.
            if (!m_sharedData.SteamManager.IsSteamClientValid && !m_sharedData.SteamInvalidFlag)
            {
                m_menuSystem.ShowPopup("Steam connection lost. Achievements and score submission disabled." ,"OK", null, null, null, true);
                m_sharedData.SteamInvalidFlag = true;
            }
            else if (m_sharedData.SteamManager.IsSteamClientValid && m_sharedData.SteamInvalidFlag)
            {
                m_menuSystem.ShowPopup("Steam connection restored. Achievements and score submission enabled." ,"OK", null, null, null, true);
                m_sharedData.SteamInvalidFlag = false;
            }
        }
    }

    /// <summary>
    /// Replaces the base behaviour entirely: no back sound is played. Only an Android device at the
    /// main menu quits, and elsewhere the event is ignored.
    /// </summary>
    protected override void ExternalBackPress()
    {
        if (Application.platform == RuntimePlatform.Android && m_menuSystem.CurrentMenuState == Globals.MenuStates.MainMenu)
        {
            Application.Quit();
        }
    }

    public override void ShowMenu()
    {
        base.ShowMenu();

        // Speed and chaos stay non-interactable while SharedData reports the tutorial as not done.
        if (!m_sharedData.DidTutorial)
        {
            m_speedButton.interactable = false;
            m_chaosButton.interactable = false;
        }
    }

    public void StandardPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        // Standard and speed share the skill-select screen and differ only in the stored mode.
        m_menuSystem.SetNextState(Globals.MenuStates.SkillSelectMenu, false);

        m_sharedData.SetApplicationMode(Globals.ApplicationMode.Standard);
    }

    public void SpeedPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        m_menuSystem.SetNextState(Globals.MenuStates.SkillSelectMenu, false);

        m_sharedData.SetApplicationMode(Globals.ApplicationMode.Speed);
    }

    /// <summary>
    /// Chaos skips skill selection: it fixes the skill level to Normal and goes straight to
    /// StartGame.
    /// </summary>
    public void ChaosPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        m_sharedData.SetSkillLevel(Globals.SkillLevels.Normal);
        m_sharedData.SetApplicationMode(Globals.ApplicationMode.Chaos);

        m_menuSystem.SetNextState(Globals.MenuStates.StartGame, false);
    }

    public void GetTheAppPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        // ConfirmGetTheApp is passed as the popup's callback; it opens an external page.
        m_menuSystem.ShowPopup("Go to\nNorthwind Studio?", "Yes", "No", ConfirmGetTheApp,null, false);
    }

    public void ConfirmGetTheApp()
    {
        Application.OpenURL("http://www.studio.example/CognizerFreeLanding.html");
    }

    public void ScoresPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        m_menuSystem.SetNextState(Globals.MenuStates.ScoresMenu, false);
    }

    public void OptionsPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        m_menuSystem.SetNextState(Globals.MenuStates.OptionsMenu, false);
    }

    public void CreditsPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        m_menuSystem.SetNextState(Globals.MenuStates.CreditsMenu, false);
    }

    public void SupportUsPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

         // check if iaps didn't init
        if (!m_sharedData.IsIAPInitialized())
        {
            // Without initialized in-app purchases the menu stays where it is and shows a notice
            // instead of changing state.
            m_menuSystem.ShowPopup("IAP not ready.\n Check network.", "OK", null, ConfirmIAPNotInitialized, null, false);
            return;
        }

        m_menuSystem.SetNextState(Globals.MenuStates.SupportUsMenu, false);
    }

    public void ExitPress()
    {
        if (m_menuSystem.IsPopUpMode ||  m_menuSystem.IsFading)
        { return; }

        Application.Quit();
    }

    /// <summary>
    /// Popup callback passed by SupportUsPress; it has no body.
    /// </summary>
    public void ConfirmIAPNotInitialized()
    {

    }
}
