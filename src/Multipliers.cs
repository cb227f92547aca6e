/*
 * Shows a pool of ten multiplier labels beside items and sets one shared opacity for all of them.
 * Awake caches each label's Text and hides it, so the serialized list needs at least ten objects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Multipliers : MonoBehaviour {

	[SerializeField]
	private List<GameObject> m_textObjects = new List<GameObject>();
	private List<Text> m_texts = new List<Text>();

	private const float c_offsetY = -64.0f;
	private const float c_offsetX1 = 65.0f;
	private const float c_offsetX10 = 63.0f;

	private Color m_color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	private void Awake()
	{
		for (int i = 0; i < 10; i++)
		{
			m_texts.Add(m_textObjects[i].GetComponent<Text>());
			m_texts[i].enabled = false;
		}
	}

	public void ClearMultipliers()
	{
		m_color.a = 1.0f;

		for (int i = 0; i < m_texts.Count; i++)
		{
			m_texts[i].enabled = false;
			m_texts[i].color = m_color;
		}
	}

	public void SetMultiplierOpacity(float opacity)
	{
		m_color.a = opacity;

		for (int i = 0; i < m_texts.Count; i++)
		{
			m_texts[i].color = m_color;
		}
	}

	public void ActivateMultiplier(int num, float itemX, float itemY)
	{
		// num runs from 1 to 10 and maps to list index 0 to 9, so a multiplier of 3 uses the third
		// label.
		num -= 1;

		Vector3 vecPos;

		// The tenth label sits two units further left than the others.
		if(num == 9)
		{
			vecPos = new Vector3(c_offsetX10 + itemX, c_offsetY + itemY, 0.0f);
		}
		else
		{
			vecPos = new Vector3(c_offsetX1 + itemX, c_offsetY + itemY, 0.0f);
		}		

		m_textObjects[num].transform.localPosition = vecPos;
		m_texts[num].enabled = true;
		m_texts[num].color = m_color;
	}
}
