/*
 * Drives a circular countdown. Update subtracts frame time while the timer runs, is visible and no
 * tutorial is active. UpdateVisual turns the elapsed fraction into rotations of two black half
 * sprites and a white, yellow or red tint. InitializeTimer sets the total and leaves the timer
 * paused, so StartTimer must follow before it counts. At three quarters elapsed the tint turns
 * red, and a warning sound plays once per initialization unless time-bonus mode is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Timer : MonoBehaviour
{
    public GameObject m_timerRing;
    public GameObject m_timerBackground;
    public GameObject m_timerWhiteHalf;
    public GameObject m_timerBlackHalf1;
    public GameObject m_timerBlackHalf2;
    private SpriteRenderer m_timerBlackHalf2Renderer;

    private SharedData m_sharedData;

    private float m_secondsRemaining;
    private float m_totalTime;

    private bool m_paused;
    private bool m_visible;
    /// <summary>
    /// Makes the warning fire once. Only InitializeTimer clears it, so moving time back with
    /// SetRemainingTime does not replay the sound.
    /// </summary>
    private bool m_warningLatch= false;

    private Color m_currentColor;

    private bool m_timeBonusMode = false;

    /// <summary>
    /// Holds all five renderers, so tint and visibility change together.
    /// </summary>
    private List<SpriteRenderer> m_renderers = new List<SpriteRenderer>();

    private void Awake()
    {
        GameObject globals = GameObject.Find("Globals");

        // Without a Globals object, Awake stops before caching SharedData or any renderer.
        if (globals == null)
        { return; }

        m_sharedData = globals.GetComponent<SharedData>();

        m_paused = true;

        // need to save off half 2 renderer for enabled/disabled update
        m_timerBlackHalf2Renderer = m_timerBlackHalf2.GetComponent<SpriteRenderer>();
        m_timerBlackHalf2Renderer.enabled = false;

        // add all renderers to list for simplicity
        m_renderers.Add(m_timerRing.GetComponent<SpriteRenderer>());
        m_renderers.Add(m_timerBackground.GetComponent<SpriteRenderer>());
        m_renderers.Add(m_timerWhiteHalf.GetComponent<SpriteRenderer>());
        m_renderers.Add(m_timerBlackHalf1.GetComponent<SpriteRenderer>());
        m_renderers.Add(m_timerBlackHalf2Renderer);
    }

    private void Update()
    {
        // Time drains only when all three conditions allow it, and it is clamped at zero rather
        // than going negative.
        if (m_paused || !m_visible || m_sharedData.InTutorial)
        { return; }

        // update remaining time and appearance
        m_secondsRemaining -= Time.deltaTime;

        if (m_secondsRemaining < 0.0f)
        { m_secondsRemaining = 0.0f; }

        UpdateVisual();
    }

    public void InitializeTimer(float inSeconds)
    {
        // Set to white first so that UpdateVisual's change check starts from white.
        SetColor(Color.white);

        m_visible = true;

        m_totalTime = inSeconds;

        m_secondsRemaining = inSeconds;

        m_paused = true;

        m_warningLatch = false;

        UpdateVisual();
    }

    public void SetVisible(bool visible)
    {
        m_visible = visible;

        for(int i = 0; i < m_renderers.Count; i++)
        {
            m_renderers[i].enabled = visible;
        }

        // Half 2 only shows in the second half of the countdown, as UpdateVisual sets it.
        m_timerBlackHalf2Renderer.enabled = visible && (m_totalTime - m_secondsRemaining) / m_totalTime >= 0.5f;
    }

    public void SetTimeBonusMode(bool inBool)
    {
        m_timeBonusMode = inBool;
    }

    public void SetRemainingTime(float inTime)
    {
        m_secondsRemaining = inTime;

        UpdateVisual();
    }

    public float GetRemainingTime()
    {
        return m_secondsRemaining;
    }

    public float GetTotalTime()
    {
        return m_totalTime;
    }

    public void StartTimer()
    {
        m_paused = false;
    }

    public void StopTimer()
    {
        m_paused = true;
    }

    private void UpdateVisual()
    {
        // 1.0f is timer up
        float timerProportion = (m_totalTime - m_secondsRemaining)/m_totalTime;

        // range of 0.0f to 0.5f
        // rotate black half 1
        float half1Angle;
        float half2Angle;

        // Example with 10 s total: 7 s left gives 0.3, so half 1 turns to -108 degrees and half 2
        // stays hidden at 0. With 3 s left (0.7), half 1 holds at -180 and half 2, now shown, has
        // turned from 180 down to 108, reaching 0 when time is up.
        if (timerProportion < 0.5f)
        {
            m_timerBlackHalf2Renderer.enabled = false;

            half1Angle = -180.0f * timerProportion * 2.0f;
            half2Angle = 0.0f;
        }
        // half2 is now rotating to cover half1
        else
        {
            m_timerBlackHalf2Renderer.enabled = true;

            half1Angle = -180.0f;
            half2Angle = -180.0f * (timerProportion - 0.5f) * 2.0f + 180.0f;
        }

        // rotate the 2 planes
        m_timerBlackHalf1.transform.eulerAngles = new Vector3 (0.0f, 0.0f, half1Angle);
        m_timerBlackHalf2.transform.eulerAngles = new Vector3 (0.0f, 0.0f, half2Angle);

        // figure out color
        Color timerColor = Color.white;

        // Red from 75% elapsed (2.5 s left of 10), yellow from 50%, white before that.
        if (timerProportion >= 0.75f)
        {
            if (!m_warningLatch)
            {
                m_warningLatch = true;

                // The latch is set even in time-bonus mode, so leaving that mode later does not
                // bring the sound back until the timer is initialized again.
                if (!m_timeBonusMode)
                { m_sharedData.AudioObject.PlaySoundEffect(Globals.SFX.TimerWarning); }
            }

            timerColor = Color.red;

        }
        else if (timerProportion >= 0.5f)
        {
            timerColor = Color.yellow;
        }

        // Renderers are retinted only when the color tier changes, not every frame.
        if (timerColor != m_currentColor)
        {
            SetColor(timerColor);
        }
    }

    private void SetColor(Color color)
    {
        m_currentColor = color;

        for(int i = 0; i < m_renderers.Count; i++)
        {
            m_renderers[i].color = color;
        }
    }
}
