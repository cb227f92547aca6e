/*
 * Draws one rule icon as a sprite that shows either a shape in white or a color on the sprite
 * SharedData returns for -1. The icon can blink: Update toggles it every half second, and
 * SetBlinkState(false) restores the visibility last set by SetVisible.
 */
using UnityEngine;

public class RuleIndicator : MonoBehaviour
{
	private SharedData m_sharedData;

	private Color c_whiteColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	private SpriteRenderer m_renderer;
	private const float c_blinkDuration = 0.5f;
	private float m_blinkTimer;
	private bool m_blinkState;
	private bool m_blinkFlag;
	private bool m_visible;

	private void Awake()
	{
		GameObject globals = GameObject.Find("Globals");

		if (globals != null)
		{
			m_sharedData = globals.GetComponent<SharedData>();
		}

		m_renderer = GetComponent<SpriteRenderer>();
		m_blinkState = false;
		m_blinkFlag = false;
		m_visible = true;
	}

	void Update()
	{
		if (m_blinkFlag)
		{
			// The renderer takes m_blinkState before the timer runs, so the icon starts hidden
			// when blinking begins.
			m_renderer.enabled = m_blinkState;

			m_blinkTimer -= Time.deltaTime;
			if (m_blinkTimer <= 0.0f)
			{
				m_blinkTimer = c_blinkDuration;
				m_blinkState = !m_blinkState;
			}
		}
	}

	public void SetBlinkState(bool blink)
	{
		m_blinkFlag = blink;

		if(blink)
		{
			m_blinkState = false;
			m_blinkTimer = c_blinkDuration;
		}
		else
		{
			m_renderer.enabled = m_visible;
		}
	}

	public void SetShape(Sprite shape)
	{
		m_renderer.sprite = shape;
		m_renderer.color = c_whiteColor;
	}

	public void SetColor(Color color)
	{
		m_renderer.color = color;
		m_renderer.sprite = m_sharedData.GetRuleShape(-1);
	}

	public void SetVisible(bool visible)
	{
		m_visible = visible;
		m_renderer.enabled = visible;
	}

}
