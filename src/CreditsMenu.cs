/*
 * Credits screen. Start writes the version string and shows the privacy button only on Android and
 * iOS players. Back presses and the link button are ignored while MenuSystem is fading.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsMenu : BaseMenu
{
    public Text VersionNumberText;

    public Button m_privacy;

    protected override void Start()
    {
        base.Start();

        VersionNumberText.text = "V" + Globals.VersionNumber;

        if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer )
        {
            m_privacy.gameObject.SetActive(true);
        }
        else
        {
            m_privacy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only when the credits menu is current, because every menu hears the back event.
    /// </summary>
    protected override void ExternalBackPress()
    {
        if (m_menuSystem.CurrentMenuState == Globals.MenuStates.CreditsMenu && !m_menuSystem.IsFading)
        {
            base.ExternalBackPress();
            BackPress();
        }
    }

    public void BackPress()
    {
        if (m_menuSystem.IsFading)
        { return; }

        m_menuSystem.PopState();
    }

    public void URLPress()
    {
        if (m_menuSystem.IsFading)
        { return; }

        Application.OpenURL("http://composer.example");
    }
}
