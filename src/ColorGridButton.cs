/*
 * Grid swatch for the colorblind menu. Initialize sets its index and color, and a mouse press on
 * it reports that index to ColorblindMenu.ProcessGridPress.
 */
using UnityEngine;

public class ColorGridButton : MonoBehaviour
{
    private SpriteRenderer m_renderer;

    private ColorblindMenu m_menu;
    private int m_num;

    private void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
    }

    public void Initialize(int num, Color color, ColorblindMenu menu)
    {
        m_num = num;
        m_renderer.color = color;
        m_menu = menu;
    }

    public void SetSprite(Sprite sprite)
    {
        m_renderer.sprite = sprite;
    }

    private void OnMouseDown()
    {
        m_menu.ProcessGridPress(m_num);
    }
}
