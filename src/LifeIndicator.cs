/*
 * Shows a life count as a row of hearts. SetLives redraws them all at once, and AddLife and
 * MinusLife fade one heart in or out.
 */
using UnityEngine;

public class LifeIndicator : MonoBehaviour
{
	public Heart[] m_hearts;
	private int m_lives;

	public int Lives
	{
		get
		{
			return m_lives;
		}
	}

	public void SetLives(int lives)
	{
		m_lives = lives;

		for (int i = 0; i < Globals.MaxLives; i++)
		{
			m_hearts[i].SetVisible(false);
		}
	
		for (int i = 0; i < lives; i++)
		{
			m_hearts[i].SetVisible(true);
		}
	}

	public void AddLife()
	{
		m_lives++;

		if (m_lives <= Globals.MaxLives)
		{			
			m_hearts[m_lives - 1].StartFade(true);
		}
		else
		{
			m_lives = Globals.MaxLives;
		}
	}

	public void MinusLife()
	{
		m_lives--;

		if (m_lives < 0)
		{
			m_lives = 0;
		}

		// Fades the heart at the new count, so going from 3 lives to 2 fades index 2.
		m_hearts[m_lives].StartFade(false);
	}
}
