/*
 * Plays the game's music and sound effects. Initialize creates one music AudioSource and several
 * effect AudioSources on the Globals object and loads the AudioAssets clip set, so it must run
 * before any play or volume call. The current music track index also picks the sound bank, so
 * multiplier, reset and timer-warning effects use clips that match the playing track. Update
 * watches the music source to notice when a song has finished, then counts down a 60-second
 * cooldown. In the MainMenu scene the next enabled track starts when the cooldown ends; in other
 * scenes NextLevelStarting starts it. Enabled tracks, the next boot track and both volumes are
 * read from and written to SharedData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    private AudioSource m_musicSource;
    private AudioSource m_multiplierSource;
    private AudioSource m_multiplierMaxSource;
    private AudioSource m_effectsSource;
    private AudioSource m_errorSource;
    private AudioSource m_menuEffectsSource;
    private AudioSource m_bigSelectSource;

    /// <summary>
    /// Holds every source except music, so SetEffectsVolume can change them all in one pass.
    /// </summary>
    private List<AudioSource> m_effectsAudioSources = new List<AudioSource>();

    /// <summary>
    /// Used as set in the Inspector unless InitSoundReferences has to instantiate the AudioAssets
    /// prefab, in which case it is replaced by that copy's component.
    /// </summary>
    [SerializeField]
    private AudioAssets m_audioAssets;

    /// <summary>
    /// Index of the playing music track (0 to 3), also used to pick the effect sound bank.
    /// </summary>
    private int m_currentSoundBank;
    private bool m_pollForMusicEnd;
    private bool m_musicHasStarted;

    private SharedData m_sharedData;
    /// <summary>
    /// Cooldown in seconds after a song ends; it is clamped at 0 so NextLevelStarting's "&lt;= 0"
    /// check passes once it has run out.
    /// </summary>
    private float m_nextTrackTimer;

    public int CurrentTrackIndex { get { return m_currentSoundBank; } }

    private void Update()
    {
        // this is the track timer
        if(m_pollForMusicEnd)
        {
            // detect when the song has completed
            if(m_musicSource.time > 0.0f)
            {
                m_musicHasStarted = true;
            }
            // After a clip ends and stops, its time reads 0 again, which marks the song as
            // finished.
            if(m_musicHasStarted && m_musicSource.time == 0.0f)
            {
                m_pollForMusicEnd = false;
                // disable the track timer and count down the cooldown instead
                m_nextTrackTimer = 60.0f;
            }
        }
        else
        {
            // this is the cooldown timer
            if (m_nextTrackTimer > 0.0f)
            {
                m_nextTrackTimer -= Time.deltaTime;
                if(m_nextTrackTimer < 0.0f)
                {
                    m_nextTrackTimer = 0.0f;
                }
                // Outside MainMenu the timer still runs down to 0 but no track starts here; the
                // cooldown is left at 0 until NextLevelStarting is called.
                if(SceneManager.GetActiveScene().name == "MainMenu" && m_nextTrackTimer <= 0.0f)
                {
                    NextTrack();
                }
            }
        }
    }

    /// <summary>
    /// For Multiplier, data is a 1-based multiplier level; other effects ignore it.
    /// </summary>
    public void PlaySoundEffect(Globals.SFX effect, int data = 0)
    {
        switch(effect)
        {
            case Globals.SFX.Multiplier:
                // Example: data 10 becomes index 9 and plays on the separate max source; data 3
                // becomes index 2 and plays on the regular multiplier source.
                data--; // net to subtract 1 here for arrays..

                // Stopping first restarts the source, so a quick run of multiplier steps does not
                // overlap on the same source.
                m_multiplierSource.Stop();

                if(data == 9)
                {
                    m_multiplierMaxSource.clip = m_audioAssets.m_soundBanks[m_currentSoundBank].m_multiplier[data];
                    m_multiplierMaxSource.Play();
                }
                else
                {
                    m_multiplierSource.clip = m_audioAssets.m_soundBanks[m_currentSoundBank].m_multiplier[data];
                    m_multiplierSource.Play();
                }          
                break;
            case Globals.SFX.MultiplierReset:
                m_multiplierSource.clip = m_audioAssets.m_soundBanks[m_currentSoundBank].m_multiplierReset;
                m_multiplierSource.Play();
                break;
            case Globals.SFX.Neutral:
                m_multiplierSource.clip = m_audioAssets.m_neutral;
                m_multiplierSource.Play();
                break;
            case Globals.SFX.TimerWarning:
                m_effectsSource.clip = m_audioAssets.m_soundBanks[m_currentSoundBank].m_timeWarning;
                m_effectsSource.Play();
                break;
            case Globals.SFX.Error:
                // Silences the multiplier and effect sources so the error sound plays alone.
                m_multiplierSource.Stop();
                m_multiplierMaxSource.Stop();
                m_effectsSource.Stop();
                m_errorSource.clip = m_audioAssets.m_error;
                m_errorSource.Play();
                break;
            case Globals.SFX.MenuSelect:
                m_menuEffectsSource.clip = m_audioAssets.m_select;
                m_menuEffectsSource.Play();
                break;
            case Globals.SFX.MenuBack:
                m_menuEffectsSource.clip = m_audioAssets.m_back;
                m_menuEffectsSource.Play();
                break;
            case Globals.SFX.MenuBigSelect:
                m_bigSelectSource.clip = m_audioAssets.m_bigSelect;
                m_bigSelectSource.Play();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Chooses evenly among the enabled tracks of the four; Random.Range with ints leaves out its
    /// upper bound, so the index is 0 to Count-1. At least one track must be enabled, or indexing
    /// the empty list throws.
    /// </summary>
    public void PlayRandomMusicTrack()
    {
        List<int> trackValidityList = new List<int>();

        for (int i = 0; i < 4; i++)
        {
            if(m_sharedData.EnabledMusicTracks[i])
                trackValidityList.Add(i);
        }

        int index = Random.Range(0, trackValidityList.Count);

        PlayMusicTrack(trackValidityList[index]);
    }

    public void PlayBootTrack()
    {
        // Starts at the saved boot index, wrapping values of 4 or more to 0. Example: saved 2 with
        // track 2 disabled and track 3 enabled plays track 3 and saves 0 for the next boot. The
        // loop ends only when it finds an enabled track.
        int bootIndex = m_sharedData.NextBootTrack;

        if (bootIndex >= 4)
            bootIndex = 0;

        bool firstTrackPlayed = false;

        while(!firstTrackPlayed)
        {
            if(m_sharedData.EnabledMusicTracks[bootIndex])
            {
                PlayMusicTrack(bootIndex);
                firstTrackPlayed = true;
            }

            bootIndex++;
            if (bootIndex == 4)
                bootIndex = 0;
        }

        m_sharedData.SetNextBootTrack(bootIndex);
        m_sharedData.Save();
    }

    /// <summary>
    /// Resets the end-of-song flags so Update waits again for this clip to begin before it can
    /// detect its end.
    /// </summary>
    public void PlayMusicTrack(int trackNum)
    {
        m_currentSoundBank = trackNum;

        m_musicSource.clip = m_audioAssets.m_music[trackNum];
        m_musicSource.Play();
        m_pollForMusicEnd = true;
        m_musicHasStarted = false;
    }

    public void Initialize(SharedData sharedData)
    {
        m_sharedData = sharedData;
        // set up audio sources
        GameObject go = GameObject.Find("Globals");

        // Without Globals no sources are created and sound references are not loaded.
        if (go == null)
        {
            return;
        }

        m_musicSource = go.AddComponent<AudioSource>();
        // Priority 0 is Unity's highest, so music is the last sound to be dropped when voices run
        // short; effects use 1.
        m_musicSource.priority = 0;

        m_multiplierSource = go.AddComponent<AudioSource>();
        m_multiplierSource.priority = 1;
        m_effectsAudioSources.Add(m_multiplierSource);

        m_multiplierMaxSource = go.AddComponent<AudioSource>();
        m_multiplierMaxSource.priority = 1;
        m_effectsAudioSources.Add(m_multiplierMaxSource);

        m_effectsSource = go.AddComponent<AudioSource>();
        m_effectsSource.priority = 1;
        m_effectsAudioSources.Add(m_effectsSource);

        m_effectsSource = go.AddComponent<AudioSource>();
        m_effectsSource.priority = 1;
        m_effectsAudioSources.Add(m_effectsSource);

        m_menuEffectsSource = go.AddComponent<AudioSource>();
        m_menuEffectsSource.priority = 1;
        m_effectsAudioSources.Add(m_menuEffectsSource);

        m_bigSelectSource = go.AddComponent<AudioSource>();
        m_bigSelectSource.priority = 1;
        m_effectsAudioSources.Add(m_bigSelectSource);

        m_errorSource = go.AddComponent<AudioSource>();
        m_errorSource.priority = 1;
        m_effectsAudioSources.Add(m_errorSource);

        // Runs after m_sharedData is set, because the free-version check writes to it.
        InitSoundReferences();
    }

    public void SetEffectsVolume(float volume)
    {
        for(int i = 0; i < m_effectsAudioSources.Count; i++)
        {
            m_effectsAudioSources[i].volume = volume;
        }

        m_sharedData.SetEffectsVolume(volume);
    }

    public void SetMusicVolume(float volume)
    {
        m_musicSource.volume = volume;

        m_sharedData.SetMusicVolume(volume);
    }
    // called from levelmanager when level is over, tells a new track to start if there's not enough music left 
    public void NextLevelStarting()
    {
        if (!m_musicSource.isPlaying && m_nextTrackTimer <= 0.0f)
        {
            NextTrack();
        }
    }

    /// <summary>
    /// Moves forward from the current track with wrap-around and skips disabled ones. Example:
    /// current 3 with only track 1 enabled tries 0, then plays 1. If the current track is the only
    /// enabled one, the loop comes back to it.
    /// </summary>
    public void NextTrack()
    {
        do
        {
            m_currentSoundBank++;
            if (m_currentSoundBank >= 4)
            {
                m_currentSoundBank = 0;
            }
        } while (!m_sharedData.EnabledMusicTracks[m_currentSoundBank]);

        PlayMusicTrack(m_currentSoundBank);
    }

    void InitSoundReferences()
    {
        GameObject assets = GameObject.Find("AudioAssets");

        if(assets == null)
        {
            // If no AudioAssets object exists yet, the prefab is instantiated and kept across
            // scene loads, and its component replaces the serialized reference.
            assets = Instantiate(Resources.Load<GameObject>("Prefabs/AudioAssets"));
            DontDestroyOnLoad(assets);
            m_audioAssets = assets.GetComponent<AudioAssets>();
        }

        // An empty second music slot is read as the free build, which sets the free-version flag
        // and prefs in SharedData.
        if(m_audioAssets.m_music[1] == null)
        {
            Debug.Log("Free Version");
            m_sharedData.FreeVersion = true;
            m_sharedData.SetPrefsForFreeVersion();
        }
    }
}
