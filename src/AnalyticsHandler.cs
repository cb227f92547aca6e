/*
 * Sends Unity Analytics custom events for tutorial pages, finished games and completed Chaos runs.
 * One dictionary is reused for every event's parameters and cleared at the start of each call, so
 * a call never carries values from the previous one.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsHandler : MonoBehaviour {

    Dictionary<string, object> dict = new Dictionary<string, object>();

    public void SendTutorialEvent(string pageName)
    {
        dict.Clear();
        dict.Add("page", pageName);
        Analytics.CustomEvent("tutorial", dict);
    }

    public void SendFinishedGameEvent(Globals.ApplicationMode mode, Globals.SkillLevels skill, int reachedLevel, int score)
    {
        dict.Clear();
        dict.Add("level", reachedLevel);
        dict.Add("score", score);
        
        // Chaos events leave out the skill level, while other modes append it; Speed on Expert
        // sends playedGame_Speed_Expert.
        if (mode == Globals.ApplicationMode.Chaos)
        {
            Analytics.CustomEvent("playedGame_"+mode.ToString(), dict);
        }
        else
        {
            Analytics.CustomEvent("playedGame_"+mode.ToString()+"_"+skill.ToString(), dict);
        }
    }

    public void SendCompletedChaosModeEvent(int score, int livesRemaining)
    {
        dict.Clear();
        dict.Add("score", score);
        dict.Add("livesRemaining", livesRemaining);
        Analytics.CustomEvent("completedChaos", dict);
    }
}
