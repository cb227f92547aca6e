/*
 * Base for menu screens. Start finds SharedData on the Globals object and MenuSystem on this
 * GameObject, and subscribes to the external back-button event, which OnDestroy removes. Derived
 * menus override the virtual hooks and call base.Start so that these references exist.
 */
using UnityEngine;

public class BaseMenu : MonoBehaviour
{
    public GameObject MenuGameObject{
        get { return m_menuGameObject; }
        set {}
    }
    [SerializeField]
    private GameObject m_menuGameObject;

    private ExternalBackButtonMonitor m_externalBackButtonMonitor;

    protected SharedData m_sharedData;
    protected MenuSystem m_menuSystem;

    protected virtual void Start()
    {
        GameObject globalsObject = GameObject.Find("Globals");
        m_sharedData = globalsObject.GetComponent<SharedData>();
        m_menuSystem = GetComponent<MenuSystem>();

        m_externalBackButtonMonitor = globalsObject.GetComponent<ExternalBackButtonMonitor>();

        // The subscription is optional; without a monitor component no back events arrive.
        if (m_externalBackButtonMonitor != null)
        { m_externalBackButtonMonitor.OnExternalBackPressed += ExternalBackPress; }
    }

    /// <summary>
    /// Unsubscribing stops the monitor from invoking this menu after it is destroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (m_externalBackButtonMonitor != null)
        { m_externalBackButtonMonitor.OnExternalBackPressed -= ExternalBackPress; }
    }

    public virtual void SetGameObjectActive(bool enable)
    {
        m_menuGameObject.SetActive(enable);
    }

    /// <summary>
    /// Only plays the back sound. Derived menus call it after checking that they are the active
    /// menu.
    /// </summary>
    protected virtual void ExternalBackPress()
    {
        m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.MenuBack);
    }

    public virtual void Reset()
    {
    }

    public virtual void ShowMenu()
    {
    }

    public virtual void UpdateMenu()
    {
    }
}
