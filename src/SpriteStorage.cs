/*
 * Holds sprite references set in the Unity Inspector: seven button shapes, eight shape icons
 * including one for no shape, and an open and closed pair for color buttons. It has no logic, and
 * the fields are public so they can be read directly.
 */
using UnityEngine;

public class SpriteStorage : MonoBehaviour
{
    [SerializeField]
    public Sprite m_buttonCircle;

    [SerializeField]
    public Sprite m_buttonCross;

    [SerializeField]
    public Sprite m_buttonDiamond;

    [SerializeField]
    public Sprite m_buttonDots;

    [SerializeField]
    public Sprite m_buttonPlus;

    [SerializeField]
    public Sprite m_buttonStar;

    [SerializeField]
    public Sprite m_buttonTriangle;

    [SerializeField]
    public Sprite m_iconCircle;

    [SerializeField]
    public Sprite m_iconCross;

    [SerializeField]
    public Sprite m_iconDiamond;

    [SerializeField]
    public Sprite m_iconDots;

    [SerializeField]
    public Sprite m_iconNoShape;

    [SerializeField]
    public Sprite m_iconPlus;

    [SerializeField]
    public Sprite m_iconStar;

    [SerializeField]
    public Sprite m_iconTriangle;

    [SerializeField]
    public Sprite m_colorButtonOpen;

    [SerializeField]
    public Sprite m_colorButtonClosed;
}
