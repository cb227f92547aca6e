/*
 * Slot button for the colorblind menu. Unlike the grid swatch, its color is set separately through
 * SetColor, because the menu changes it as slots fill and empty. A press reports the slot index to
 * ProcessSelectedPress.
 */
using UnityEngine;

public class ColorSelectedButton : MonoBehaviour
{
    private SpriteRenderer m_renderer;

    private ColorblindMenu m_menu;
    private int m_num;

    private void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
    }

    public void Initialize(int num, ColorblindMenu menu)
    {
        m_num = num;
        m_menu = menu;
    }

    public void SetSprite(Sprite sprite)
    {
        m_renderer.sprite = sprite;
    }

    public void SetColor(Color color)
    {
        m_renderer.color = color;
    }

    private void OnMouseDown()
    {
        m_menu.ProcessSelectedPress(m_num);
    }
}
