/*
 * Fades a heart sprite in or out over half a second by driving its alpha, starting from the color
 * it had in Awake. StartFade begins or reverses a fade, Update advances it each frame, and
 * SetVisible cancels any fade and restores the original color at once.
 */
using UnityEngine;

public class Heart : MonoBehaviour
{
    private SpriteRenderer m_renderer;
    
    private const float c_fadeDuration = 0.5f;
    private float m_fadeTimer;
    private float m_fadeDirection;
    private float m_currentFadeOpacity;
    private Color m_heartColor;

    private void Awake()
    {
        m_renderer = GetComponent<SpriteRenderer>();
        m_heartColor = m_renderer.color;
    }

    private void Update()
    {
        // m_fadeTimer above zero means a fade is running; its last frame snaps opacity to exactly
        // 1 or 0.
        if (m_fadeTimer > 0)
        {
            m_fadeTimer -= Time.deltaTime;
            if (m_fadeTimer <= 0)
            {
                m_fadeTimer = 0;

                if (m_fadeDirection == 1)
                {
                    m_currentFadeOpacity = 1;
                }
                else
                {
                    m_currentFadeOpacity = 0;
                }
            }
            else
            {
                m_currentFadeOpacity += m_fadeDirection * (Time.deltaTime / c_fadeDuration);
            }

            Color color = m_heartColor;
            color.a = m_currentFadeOpacity;
            m_renderer.color = color;
        }
    }

    public void SetVisible(bool visible)
    {
        // Cancels any fade and restores the stored color, alpha included.
        m_fadeTimer = 0;
        m_renderer.color = m_heartColor;
        m_renderer.enabled = visible;
    }

    public void StartFade(bool becomeVisible)
    {
        m_renderer.enabled = true;
        if (m_fadeTimer == 0)
        {
            m_fadeTimer = c_fadeDuration;

            if (becomeVisible)
            {
                m_currentFadeOpacity = 0;
                m_fadeDirection = 1;
            }
            else
            {
                m_currentFadeOpacity = 1;
                m_fadeDirection = -1;
            }

            Color color = m_heartColor;
            color.a = m_currentFadeOpacity;
            m_renderer.color = color;
        }
        else
        {
            if (becomeVisible)
            {
                if (m_fadeDirection == -1)
                {
                    m_fadeDirection = 1;
                    // Reversing mid-fade runs for the time already spent, heading back from the
                    // current opacity. Example: fading out with 0.2 s left, opacity near 0.4,
                    // reverses into a 0.3 s fade back up to 1.
                    m_fadeTimer = c_fadeDuration - m_fadeTimer;
                }
            }
            else
            {
                if (m_fadeDirection == 1)
                {
                    m_fadeDirection = -1;
                    m_fadeTimer = c_fadeDuration - m_fadeTimer;
                }
            }
        }
    }
}
