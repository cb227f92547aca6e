/*
 * Turns game events into platform achievements and stats. Callers report a milestone or the end of
 * a game, and the checks here compare score, level, lives, mode and skill level from the shared
 * SharedData component against fixed thresholds. Every award goes through UpdateAchievement, which
 * drops it when player accomplishments are disabled and otherwise forwards it only on the Steam
 * platform. The Steam helpers map each enum value to the string ID the Steam manager expects.
 * Awake must run, and a GameObject named Globals carrying SharedData must exist, before any other
 * method is called.
 */
using UnityEngine;


public class AchievementManager : MonoBehaviour
{
	/// <summary>
	/// Holds the shared game state (mode, skill level, flags) and the Steam manager; it is set once
	/// in Awake and read by every other method.
	/// </summary>
	SharedData m_sharedData;

	// Use this for initialization
	void Awake()
	{
		// GameObject.Find returns null if no active object named Globals exists, which would make
		// the next line throw.
		GameObject globalsObject = GameObject.Find("Globals");
		m_sharedData = globalsObject.GetComponent<SharedData>();
	}
	
	// Achievements
	//--------------------------------------------------------------
	public void GotZen10xMultiplier()
	{
		UpdateAchievement(Globals.Achievements.FirstSteponthePathToEnlightenment);
	}
	
	/// <summary>
	/// Awards a tier only on Expert skill and only for levels 5, 10 and 25; any other level or
	/// skill does nothing. Lives are not checked here, so the method relies on the caller's
	/// condition.
	/// </summary>
	public void CompletedLevelWithMaxLives(int level)
	{
		if (m_sharedData.SkillLevel == Globals.SkillLevels.Expert)
		{
			// speedy perfectionist
			if (level == 5)
			{
				UpdateAchievement(Globals.Achievements.SpeedyPerfectionist1);
			}
			else if (level == 10)
			{
				UpdateAchievement(Globals.Achievements.SpeedyPerfectionist2);
			}
			else if (level == 25)
			{
				UpdateAchievement(Globals.Achievements.SpeedyPerfectionist3);
			}
		}
	}

	// Check for endgame achievements
	//--------------------------------------------------------------
	public void CheckForEndOfGameAchivements(int score, int level, int lives)
	{
		// standard mode endgame stuff
		if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Standard
		    && m_sharedData.SkillLevel == Globals.SkillLevels.Normal)
		{
			// The three tiers are independent ifs, so a high score also earns every lower tier:
			// 4000 triggers tier 1 and tier 2. Standard mode only counts on Normal skill.
			if (score >= 2000)
			{
				UpdateAchievement(Globals.Achievements.StandardPointFreak1);
			}
			if (score >= 3500)
			{
				UpdateAchievement(Globals.Achievements.StandardPointFreak2);
			}
			if (score >= 6000)
			{
				UpdateAchievement(Globals.Achievements.StandardPointFreak3);
			}
		}

		// speed mode endgame stuff
		if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Speed
		    && score >= 3000)
		{
			// Gives one award per skill level; a skill value not listed here, or a score under
			// 3000, gives nothing.
			switch (m_sharedData.SkillLevel)
			{
			case Globals.SkillLevels.Normal:
				UpdateAchievement(Globals.Achievements.NormalSpeedDemon);
				break;
			case Globals.SkillLevels.Advanced:
				UpdateAchievement(Globals.Achievements.AdvancedSpeedDemon);
				break;
			case Globals.SkillLevels.Expert:
				UpdateAchievement(Globals.Achievements.ExpertSpeedDemon);
				break;
			}
		}

		// chaos mode endgame stuff
		if (m_sharedData.ApplicationMode == Globals.ApplicationMode.Chaos)
		{
			// Chaos mode ignores skill level. Ending with Globals.MaxLives earns ZenPathfinder.
			// ZenMaster also needs the exact score of 550 per level plus 3000, so level 10 needs
			// exactly 8500.
			if (lives == Globals.MaxLives)
			{
				UpdateAchievement(Globals.Achievements.ZenPathfinder);

				if (score == 550*level + 3000)
				{
					UpdateAchievement(Globals.Achievements.ZenMaster);
				}
			}

			// Uses the same cumulative thresholds as standard mode, checked whatever lives remain.
			if (score >= 2000)
			{
				UpdateAchievement(Globals.Achievements.ZenInitiate);
			}
			if (score >= 3500)
			{
				UpdateAchievement(Globals.Achievements.ZenAdept);
			}
			if (score >= 6000)
			{
				UpdateAchievement(Globals.Achievements.ZenAscendant);
			}
		}
	}

	// Stat Functions
	//--------------------------------------------------------------
	public void IncrementStat(Globals.Stats stat)
	{
		// Stats are sent only on Steam and, unlike achievements, are not suppressed by
		// PlayerAccomplishmentsDisabled.
		if (m_sharedData.SteamManager.IsSteamPlatform())
		{
			IncrementStatSteam(stat);
		}
	}

	// Achievement Function
	//--------------------------------------------------------------
	public void UpdateAchievement(Globals.Achievements achievement)
	{
		// When accomplishments are disabled, nothing reaches any platform.
		if (m_sharedData.PlayerAccomplishmentsDisabled)
		{
			return;
		}
		
		if (m_sharedData.SteamManager.IsSteamPlatform())
		{
			UpdateAchievementSteam(achievement);
		}
	}

	// Platform-specific stat functions
	//--------------------------------------------------------------
	private void IncrementStatSteam(Globals.Stats stat)
	{
		// Stats not listed here are ignored.
		switch (stat)
		{
		case Globals.Stats.ChangeTrackSetting:
		{
			m_sharedData.SteamManager.IncrementPlayerStat("Stat_TrackSettingChanges");
			break;
		}
		case Globals.Stats.ChangeColorSetting:
		{
			m_sharedData.SteamManager.IncrementPlayerStat("Stat_ColorSettingChanges");
			break;
		}
		case Globals.Stats.Mistake:
		{
			m_sharedData.SteamManager.IncrementPlayerStat("Stat_Mistakes");
			break;
		}
		}
	}
	
	// Platform-specific achievement functions
	//--------------------------------------------------------------
	private void UpdateAchievementSteam(Globals.Achievements achievement)
	{
		// Achievements not listed fall through the switch and trigger nothing.
		switch (achievement)
		{
			case Globals.Achievements.NormalSpeedDemon:
			{
				// normal speed demon
				m_sharedData.SteamManager.TriggerAchievement("ACH_NormalSpeedDemon");
				break;
			}
			case Globals.Achievements.AdvancedSpeedDemon:
			{
				// advanced speed demon
				m_sharedData.SteamManager.TriggerAchievement("ACH_AdvancedSpeedDemon");
				break;
			}
			case Globals.Achievements.ExpertSpeedDemon:
			{
				// expert speed demon
				m_sharedData.SteamManager.TriggerAchievement("ACH_ExpertSpeedDemon");
				break;
			}
			case Globals.Achievements.SpeedyPerfectionist1:
			{
				// speedy perfectionist tier 1
				m_sharedData.SteamManager.TriggerAchievement("ACH_SpeedyPerfectionist1");
				break;
			}
			case Globals.Achievements.SpeedyPerfectionist2:
			{
				// speedy perfectionist tier 2
				m_sharedData.SteamManager.TriggerAchievement("ACH_SpeedyPerfectionist2");
				break;
			}
			case Globals.Achievements.SpeedyPerfectionist3:
			{
				// speedy perfectionist tier 3
				m_sharedData.SteamManager.TriggerAchievement("ACH_SpeedyPerfectionist3");
				break;
			}
			case Globals.Achievements.StandardPointFreak1:
			{
				// standard point freak tier 1
				m_sharedData.SteamManager.TriggerAchievement("ACH_StandardPointFreak1");
				break;
			}
			case Globals.Achievements.StandardPointFreak2:
			{
				// standard point freak tier 2
				m_sharedData.SteamManager.TriggerAchievement("ACH_StandardPointFreak2");
				break;
			}
			case Globals.Achievements.StandardPointFreak3:
			{
				// standard point freak tier 3
				m_sharedData.SteamManager.TriggerAchievement("ACH_StandardPointFreak3");
				break;
			}
			case Globals.Achievements.ThatWasEasy:
			{
				// that was easy
				m_sharedData.SteamManager.TriggerAchievement("ACH_ThatWasEasy");
				break;
			}
			case Globals.Achievements.FirstSteponthePathToEnlightenment:
			{
				// first step on the path to enlightenment
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenFirstStep");
				break;
			}
			case Globals.Achievements.ZenInitiate:
			{
				// zen initiate
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenInitiate");
				break;
			}
			case Globals.Achievements.ZenAdept:
			{
				// zen adept
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenAdept");
				break;
			}
			case Globals.Achievements.ZenAscendant:
			{
				// zen ascendant
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenAscendent");
				break;
			}
			case Globals.Achievements.ZenPathfinder:
			{
				// zen pathfinder
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenPathfinder");
				break;
			}
			case Globals.Achievements.ZenMaster:
			{
				// zen master
				m_sharedData.SteamManager.TriggerAchievement("ACH_ZenMaster");
				break;
			}
		}
	}
}
