/*
 * Holds audio clips assigned in the Unity Inspector: music tracks, one-off menu sounds and an
 * array of sound banks, each grouping multiplier, multiplier-reset and time-warning clips.
 */
using UnityEngine;

public class AudioAssets : MonoBehaviour
{
    public AudioClip[] m_music;

    /// <summary>
    /// Marked Serializable so the Inspector can show and edit the entries of m_soundBanks.
    /// </summary>
    [System.Serializable]
    public class SoundBank
    {
        [SerializeField]
        public AudioClip[] m_multiplier;
        public AudioClip m_multiplierReset;
        public AudioClip m_timeWarning;
    }
    public SoundBank[] m_soundBanks;
    
    public AudioClip m_error;
    public AudioClip m_neutral;
    public AudioClip m_select;
    public AudioClip m_bigSelect;
    public AudioClip m_back;
}
