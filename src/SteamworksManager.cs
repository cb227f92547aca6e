/*
 * Connects the desktop builds to Steam through Facepunch.Steamworks. It creates the client in
 * Awake, pumps its callbacks every frame, and disposes of it on destroy. Seven leaderboards are
 * requested once the client is valid, and their score fetches are started and polled across frames
 * until every board has results, which sets LeaderboardsReady. Score submission, the stat counter
 * and achievements skip their work when accomplishments are disabled in SharedData. A mode and
 * skill level are turned into a board through one index mapping, shared by the overlay page and
 * score submission.
 */
using Facepunch.Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SteamworksManager : MonoBehaviour
{
    // set to the app id assigned by Steam
    private const uint c_steamAppID = 0;

    [HideInInspector]
    public bool LeaderboardsReady { get { return m_leaderboardsReady; } }

    /// <summary>
    /// False whenever no client was created, as on non-Steam platforms.
    /// </summary>
    [HideInInspector]
    public bool IsSteamClientValid
    {
        get
        {
            if (m_client == null)
                return false;
            return m_client.IsValid;
        }
    }

    private SharedData m_sharedData;

    private Facepunch.Steamworks.Client m_client;

    private List<Leaderboard> m_leaderboards = new List<Leaderboard>();

    /// <summary>
    /// Stays null until StartLeaderboardFetch succeeds; CheckLeaderboardFetch reads it only after
    /// m_leaderboardFetchStarted is set.
    /// </summary>
    private List<Leaderboard> m_leaderboardsToFetch;
    private List<Leaderboard> m_leaderboardsFetching = new List<Leaderboard>();
    private bool m_leaderboardFetchStarted;
    private bool m_leaderboardsReady;

    private void Awake()
    {
        GameObject go = GameObject.Find("Globals");
        // Needs Globals to already carry SharedData, which Booter adds before this component.
        m_sharedData = go.GetComponent<SharedData>();

        if(IsSteamPlatform())
        {
            Config.ForUnity(Application.platform.ToString());
            m_client = new Client(c_steamAppID);

            // If the client is not valid yet, this returns without setting the started flag, and
            // Update retries each frame.
            StartLeaderboardFetch();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if(IsSteamPlatform())
        {
            // Pumps Steam callbacks; async results such as leaderboard fetches and score adds
            // arrive only through this.
            if (Client.Instance != null)
                Client.Instance.Update();

            if(!m_leaderboardFetchStarted)
            {
                StartLeaderboardFetch();
            }

            CheckLeaderboardFetch();
        }
    }

    private void OnDestroy()
    {
        // important you do this!
        if (m_client != null)
            m_client.Dispose();
    }

    public void ShowLeaderboardInOverlay(Globals.ApplicationMode mode, Globals.SkillLevels skillLevel)
    {
        // Indexed by GetLeaderboardIndex, so the order must match its 0 to 6 mapping.
        ulong[] boardIds = { 2189471ul, 2189472ul, 2189473ul,
                           2189475ul, 2189476ul, 2189474ul, 2189477ul};

        string content = "https://steamcommunity.com//stats/" + c_steamAppID + "/leaderboards/" + boardIds[GetLeaderboardIndex(mode, skillLevel)].ToString();
        m_client.Overlay.OpenUrl(content);
    }

    public void TestFriends()
    {
        if (m_client == null)
            return;

        foreach (var friend in m_client.Friends.All)
        {
            Debug.Log(string.Format("{0}: {1}", friend.Id, friend.Name));
        }
    }

    /// <summary>
    /// Only standalone players count; the Unity Editor platforms return false, so nothing
    /// Steam-related runs there.
    /// </summary>
    public bool IsSteamPlatform()
    {
        if(Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return true;
        }

        return false;
    }

    // accomplishment methods
    public void IncrementPlayerStat(string statName)
    {
        if (m_sharedData.PlayerAccomplishmentsDisabled == true)
            return;

        if (m_client.IsValid)
        {
            // Adds 1 to the named stat.
            m_client.Stats.Add(statName, 1, true);
        }
    }

    public void TriggerAchievement(string achievementName)
    {
        if (m_sharedData.PlayerAccomplishmentsDisabled == true)
            return;

        if (m_client.IsValid)
        {
            m_client.Achievements.Trigger(achievementName, true);
        }
    }

    public void SubmitScore(Globals.ApplicationMode mode, Globals.SkillLevels skillLevel, int score)
    {
        int index = GetLeaderboardIndex(mode, skillLevel);
        // semi fail safe on consumables that have the mode as 'none'
        if (index == -1)
            return;

        if (!IsSteamPlatform() || m_sharedData.PlayerAccomplishmentsDisabled == true || m_client.IsValid == false)
        {
            return;
        }

        // Indexes the boards in the order they were added in StartLeaderboardFetch, which matches
        // GetLeaderboardIndex.
        m_leaderboards[index].AddScore(false, score, null, AddScoreSuccessCallback, FailureCallback);
    }

    private void StartLeaderboardFetch()
    {
        if(m_client.IsValid == false)
        {
            return;
        }

        // pre-cache our leaderboards into three lists, one with all the boards, one with ones to fetch and then one with ones that are fetching
        m_leaderboards.Add(m_client.GetLeaderboard("Standard-Normal", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Standard-Advanced", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Standard-Expert", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Speed-Normal", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Speed-Advanced", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Speed-Expert", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        m_leaderboards.Add(m_client.GetLeaderboard("Zen", Client.LeaderboardSortMethod.None, Client.LeaderboardDisplayType.None));
        // A separate copy, so removing boards as their fetches start leaves the full list intact
        // for score submission.
        m_leaderboardsToFetch = new List<Leaderboard>(m_leaderboards);

        m_leaderboardFetchStarted = true;
    }

    private void CheckLeaderboardFetch()
    {
        // if we've begun the scoreboard fetch (which of course wouldn't happen without Steam)
        if (m_leaderboardFetchStarted)
        {
            // if there's some scoreboards left to start getting, init em
            if (m_leaderboardsToFetch.Count > 0)
            {
                // Iterates backwards so removing an entry does not shift the ones still to be
                // visited.
                for (int i = m_leaderboardsToFetch.Count - 1; i >= 0; i--)
                {
                    if (m_leaderboardsToFetch[i].IsValid)
                    {
                        // A board that is not valid yet, or whose request returns false, stays in
                        // the to-fetch list and is retried next frame.
                        if (m_leaderboardsToFetch[i].FetchScores(Leaderboard.RequestType.Global, 0, 10))
                        {
                            m_leaderboardsFetching.Add(m_leaderboardsToFetch[i]);
                            m_leaderboardsToFetch.Remove(m_leaderboardsToFetch[i]);
                        }
                    }
                }
            }
        }
        // finally if all the fetches have completed, publish the lbrd
        if (!m_leaderboardsReady)
        {
            // if our list of currently fetching stuff has all leaderboards in it, i.e. we've checked each validity and started them
            if (m_leaderboardsFetching.Count == 7)
            {
                bool anyLeaderboardIsNull = false;

                // spin through the leaderboards, see if they still have null results
                foreach (Leaderboard lb in m_leaderboardsFetching)
                {
                    if (lb.Results == null)
                    {
                        anyLeaderboardIsNull = true;
                    }
                }
                // if the results weren't null... then leaderboards are fetched
                if (!anyLeaderboardIsNull)
                {
                    // Readiness is set only after all seven boards have non-null results; until
                    // then the check repeats each frame.
                    m_leaderboardsFetching.Clear();
                    m_leaderboardsReady = true;
                }
            }
        }
    }

    private void AddScoreSuccessCallback(Leaderboard.AddScoreResult result)
    {
        Debug.Log("AddScoreSuccess: " + result.Score);
    }

    private void FailureCallback(Facepunch.Steamworks.Callbacks.Result result)
    {
        Debug.Log("Async Call Failure: " + result);
    }

    /// <summary>
    /// Chaos maps to 6 (the seventh board added, "Zen"), Standard to 0 to 2, and any other mode to
    /// 3 to 5 (the Speed boards). Example: Standard at Advanced gives 1, which is
    /// "Standard-Advanced". A skill level outside the three gives -1.
    /// </summary>
    private int GetLeaderboardIndex(Globals.ApplicationMode mode, Globals.SkillLevels skillLevel)
    {
        if (mode == Globals.ApplicationMode.Chaos)
        {
            return 6;
        }
        else if (mode == Globals.ApplicationMode.Standard)
        {
            switch (skillLevel)
            {
                case Globals.SkillLevels.Normal: return 0;
                case Globals.SkillLevels.Advanced: return 1;
                case Globals.SkillLevels.Expert: return 2;
            }
        }
        else
        {
            switch (skillLevel)
            {
                case Globals.SkillLevels.Normal: return 3;
                case Globals.SkillLevels.Advanced: return 4;
                case Globals.SkillLevels.Expert: return 5;
            }
        }

        return -1;
    }
}
