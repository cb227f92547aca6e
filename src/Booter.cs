/*
 * Runs once per session: it caps the frame rate at 30 and, if no Globals object exists, builds it
 * as a persistent object carrying the shared services. The order matters. SharedData is
 * initialized first because AudioManager and SteamworksManager read it. AudioManager.Initialize
 * creates the sources before the volumes are applied and the boot track plays. SteamworksManager's
 * Awake runs during AddComponent and finds SharedData on Globals.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Facepunch.Steamworks;

public class Booter : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 30;

        if (GameObject.Find("Globals") == null)
        {
            // first time in game, run the initializations
            GameObject globals = new GameObject("Globals");
            DontDestroyOnLoad(globals);

            SharedData sharedData = globals.AddComponent<SharedData>();
            sharedData.Initialize();

            // create the analytics tracker
            globals.AddComponent<AnalyticsHandler>();

            AudioManager audioManager = globals.AddComponent<AudioManager>();
            audioManager.Initialize(sharedData);
            sharedData.SetAudioObject(audioManager);
            audioManager.SetMusicVolume(sharedData.MusicVolume);
            audioManager.SetEffectsVolume(sharedData.EffectsVolume);
            audioManager.PlayBootTrack();
            
            // create the steamworks handler
            SteamworksManager steam = globals.AddComponent<SteamworksManager>();
            sharedData.SteamManager = steam;
            
            // create the achievement manager
            AchievementManager achieves = globals.AddComponent<AchievementManager>();
            sharedData.AchievesManager = achieves;
            
            globals.AddComponent<ExternalBackButtonMonitor>();
        }
    }
}
