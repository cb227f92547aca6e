/*
 * Keeps game state that lives across scenes: settings, tutorial flags, high scores, the player's
 * color mapping, shape sprites, and links to the audio, Steam, achievement and purchase managers.
 * Awake builds the file paths, and Initialize must then run once to fill the color and sprite
 * tables, load saved data and create the purchase manager. Settings and the color table are each
 * stored as a BinaryFormatter blob, Base64-encoded, in PlayerPrefs. On load, an old data file on
 * disk is read, copied into PlayerPrefs and deleted. Live fields are copied into a SavedData
 * snapshot before saving and copied back out after loading.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

// Collection of methods that deal with all data that needs to be shared across scenes.

public class SharedData : MonoBehaviour 
{
	/// <summary>
	/// Created only in Initialize, so every purchase method below needs Initialize to have run
	/// first.
	/// </summary>
	IAPManager m_IAPManager;

	#region Public Properties

	public bool FreeVersion 
	{ 
		get { return m_freeVersion; } 
		set { m_freeVersion = value; } 
	}

	public AudioManager AudioObject 
	{
		get { return m_audioManager; }
	}

	public float ScaleFactor
	{
		get { return m_scaleFactor; }
	}

	public int LastScore 
	{
		get { return m_lastScore; }
	}

	public Globals.ApplicationMode LastMode
	{
		get { return m_lastMode; }
	}

	public Globals.SkillLevels LastSkill
	{
		get { return m_lastSkill; }
	}

	public bool PlayerAccomplishmentsDisabled
	{
		get { return m_playerAccomplishmentsDisabled; }
		set { m_playerAccomplishmentsDisabled = value; }
	}

	public Globals.SkillLevels SkillLevel
	{ 
		get { return m_skillLevel; }
	}

	public Globals.ApplicationMode ApplicationMode
	{
		get { return m_applicationMode; }
	}

	/// <summary>
	/// Returns the live list, which SaveSettings stores by reference, so changes made through it
	/// are written on the next save.
	/// </summary>
	public List<bool> EnabledMusicTracks
	{
		get { return m_enabledMusicTracks; }
	}

	public bool PlayedAGameThisSession
	{
		get { return m_playedAGameThisSession; }
	}

	public bool DidTutorial
	{
		get { return m_didTutorial; }
	}

	public bool InTutorial
	{
		get { return m_inTutorial; }
	}

	public bool SawChaosTutorial
	{
		get { return m_sawChaosTutorial; }
	}

	public float MusicVolume 
	{ 
		get { return m_musicVolume; } 
	}

	public float EffectsVolume
	{ 
		get { return m_effectsVolume; } 
	}

	public int NextBootTrack
	{
		get { return m_nextBootTrack; }
	}

	public SteamworksManager SteamManager
	{
		get { return m_steamworksManager; }
		set { m_steamworksManager = value; }
	}

	public bool SteamInvalidFlag
	{
		get { return m_steamInvalidFlag; }
		set { m_steamInvalidFlag = value; }
	}

	public AchievementManager AchievesManager
	{
		get { return m_achievementManager; }
		set { m_achievementManager = value; }
	}

	#endregion //Public Properties


	/// <summary>
	/// Snapshot of everything persisted in the settings blob. BinaryFormatter writes these fields
	/// by name, so renaming or retyping one affects reading blobs already stored in PlayerPrefs.
	/// </summary>
	[Serializable]
	private class SavedData 
	{
		public bool m_didTutorial;
		public bool m_sawChaosTutorial;
		public int m_nextBootTrack;

		public Dictionary<string, List<int>> m_highScores;

		public float m_musicVolume;
		public float m_effectsVolume;
		public List<bool> m_enabledMusicTracks;

		/// <summary>
		/// Sets default volumes and four enabled tracks but adds no high-score keys; SetDefaults or
		/// ValidateData adds those.
		/// </summary>
		public SavedData()
		{
			m_highScores = new Dictionary<string, List<int>>();

			m_musicVolume = 0.65f;
			m_effectsVolume = 0.65f;

			m_enabledMusicTracks = new List<bool>() { true, true, true, true };
		}

		/// <summary>
		/// Adds seven keys, one per Standard or Speed skill pair (for example "StandardNormal")
		/// plus "Chaos" alone, matching the keys GetHighScores builds.
		/// </summary>
		public void SetDefaults()
		{
			m_didTutorial = false;
			m_sawChaosTutorial = false;
			m_highScores.Clear();

			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Normal.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Advanced.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Expert.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Normal.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Advanced.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Expert.ToString(), new List<int>());
			m_highScores.Add(Globals.ApplicationMode.Chaos.ToString(), new List<int>());

			m_musicVolume = 0.65f;
			m_effectsVolume = 0.65f;
			m_enabledMusicTracks.Clear();
			m_nextBootTrack = 0;

			// Rebuilds the four track flags after the Clear above, all enabled.
			for( int i = 0; i < 4; ++i )
			{
				m_enabledMusicTracks.Add( true );
			}
		}
	}
		
	/// <summary>
	/// Staging object for persistence: SaveSettings copies fields in, CopySettingsFromSaveData
	/// copies them out, and loading replaces it with a freshly decoded instance.
	/// </summary>
	private SavedData m_savedData = new SavedData();

	public event Action OnPurchaseCompleteNotification;
	public event Action OnPurchaseFailedNotification;

	// Filenames for saved data.
	string m_colorTableFilename;
	string m_settingsFilename;

    // raw colors to use, these need to be chosen from to fill out colorTable
	List<Color> m_rawColors = new List<Color>();		// the colors to be shown (using colorTable as a map on top of this list)
	List<int> m_colorTable = new List<int>();			// mapping of rawColors to game colors (so player can choose colors)


	// holds the sprites that represent the shapes in game. Also contains shape for the color mod, though it is not always used.
	List<Sprite> m_shapeTable = new List<Sprite>();
	List<Sprite> m_ruleShapeTable = new List<Sprite>();

	// Sprites for the color toggle button.
	Sprite m_colorButtonOpen;
	Sprite m_colorButtonClosed;

	// PlayerPrefs keys.
	string m_colorTableKey = "colortable";
	string m_settingsKey = "settings";

	/// <summary>
	/// Keyed by mode name plus skill name, except Chaos, which ignores skill. After a load or save
	/// it is the same dictionary object as m_savedData.m_highScores.
	/// </summary>
	public Dictionary<string, List<int>> m_highScores = new Dictionary<string, List<int>>();
	System.Random m_randomGenerator = new System.Random();


	// indicates that a free version is using the shared data
	bool m_freeVersion;

	// Scale factor for adjusting position and scale of in-game objects and UI elements.
	float m_scaleFactor;

	int m_lastScore;

	// Flag to indicate we've played a game (and can show the results menu bar) this session.
	bool m_playedAGameThisSession = false;

	Globals.ApplicationMode m_lastMode;
	Globals.SkillLevels m_lastSkill;

	// Toggle for disabling achievements, Steam API, etc.
	bool m_playerAccomplishmentsDisabled = false;

	bool m_didTutorial;
	bool m_inTutorial;
	bool m_sawChaosTutorial;

	float m_musicVolume;
	float m_effectsVolume;

	// List of bools indicating which of the four tracks can be played.
	List<bool> m_enabledMusicTracks;

	// Track to use when the app is restarted and theme music should be resumed.
	int m_nextBootTrack;


	/// <summary>
	/// Current selection, in memory only, unlike the saved fields above.
	/// </summary>
	Globals.SkillLevels m_skillLevel = Globals.SkillLevels.Normal;

	Globals.ApplicationMode m_applicationMode = Globals.ApplicationMode.Standard;


	AudioManager m_audioManager;

	SteamworksManager m_steamworksManager;
	bool m_steamInvalidFlag = false;

	AchievementManager m_achievementManager;


	/// <summary>
	/// Load reads these paths, so Initialize has to come after Awake.
	/// </summary>
	public void Awake()
	{
		m_colorTableFilename = Application.persistentDataPath + "/ColorTable.dat";

		m_settingsFilename = Application.persistentDataPath + "/Settings.dat";
	}

	public SharedData()
	{
		m_lastMode = Globals.ApplicationMode.Standard;
		m_lastSkill = Globals.SkillLevels.Normal;
	}

	/// <summary>
	/// Leaves only track 0 enabled and resets the boot track, then writes settings only. The list
	/// must already hold four entries, so this needs a completed load.
	/// </summary>
	public void SetPrefsForFreeVersion()
	{
		m_enabledMusicTracks[0] = true;
		m_enabledMusicTracks[1] = false;
		m_enabledMusicTracks[2] = false;
		m_enabledMusicTracks[3] = false;
		m_nextBootTrack = 0;
		SaveSettings();
	}

	public bool IsIAPInitialized()
	{
		return m_IAPManager.IsInitialized;
	}

	public bool CheckForPurchase(string purchaseID)
	{
		return m_IAPManager.CheckIfPurchased (purchaseID);
	}


	/// <summary>
	/// An already-owned product is skipped, and in that case neither callback is called.
	/// </summary>
	public void InitiatePurchase(string purchaseID, Action<string> successCallback, Action<PurchaseFailureReason> failureCallback)
	{
		if( !CheckForPurchase(purchaseID) )
		{
			m_IAPManager.InitiatePurchase (purchaseID, successCallback, failureCallback);
		}
	}

	public void RestorePurchases()
	{
		m_IAPManager.RestorePurchases ();
	}

	public Product[] GetIAPProducts()
	{
		return m_IAPManager.GetProducts ();
	}

	/// <summary>
	/// Relays the purchase manager's event to this object's subscribers; the null check skips the
	/// call when nobody has subscribed.
	/// </summary>
	void NotifyPurchaseComplete()
	{
		if (OnPurchaseCompleteNotification != null) 
		{
			OnPurchaseCompleteNotification ();
		}
	}

	void NotifyPurchaseFailed()
	{
		if (OnPurchaseFailedNotification != null) 
		{
			OnPurchaseFailedNotification ();
		}
	}


	public void SetAudioObject(AudioManager manager)
	{
		m_audioManager = manager;
	}

	/// <summary>
	/// Kept in memory only; the value is persisted on the next Save or SaveSettings.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		m_musicVolume = volume;
	}

	public void SetEffectsVolume(float volume)
	{
		m_effectsVolume = volume;
	}

	public void SetNextBootTrack(int nextTrack)
	{
		m_nextBootTrack = nextTrack;
	}

	/// <summary>
	/// Save writes both the color table and the settings.
	/// </summary>
	public void ResetTutorials()
	{
		m_didTutorial = false;
		m_sawChaosTutorial = false;
		Save ();
	}

	/// <summary>
	/// Clears each list in place, so every key remains and GetHighScores lookups still succeed.
	/// </summary>
	public void ResetScores()
	{
		foreach (var highScores in m_highScores.Values) 
		{
			highScores.Clear ();
		}

		// Save the 'cleared' high score list.
		Save();
	}

	public void SetDidTutorial(bool didTutorial)
	{
		m_didTutorial = didTutorial;
		Save();
	}

	/// <summary>
	/// Not persisted, unlike the other tutorial flags.
	/// </summary>
	public void SetInTutorial(bool inTutorial)
	{
		m_inTutorial = inTutorial;
	}

	public void SetSkillLevel(Globals.SkillLevels level)
	{
		m_skillLevel = level;
	}

	public void SetSawChaosTutorial(bool sawTutorial)
	{
		m_sawChaosTutorial = sawTutorial;
		Save();
	}

	/// <summary>
	/// Marks that a game has ended this session, as well as storing the score.
	/// </summary>
	public void SetLastScore(int lastScore)
	{
		m_playedAGameThisSession = true;
		m_lastScore = lastScore;
	}

	public void SetLastMode(Globals.ApplicationMode mode)
	{
		m_lastMode = mode;
	}

	public void SetLastSkill(Globals.SkillLevels skill)
	{
		m_lastSkill = skill;
	}

	public void SetApplicationMode(Globals.ApplicationMode applicationMode)
	{
		m_applicationMode = applicationMode;
	}

	//Insert a score into the current highscores list.
	public void InsertHighScore(int score, Globals.ApplicationMode mode, Globals.SkillLevels skill)
	{
		//Insert and sort highscores for selected mode
		List<int> highscores = GetHighScores(mode, skill);
		// GetHighScores returns a sorted copy, so this Add does not touch the stored list until
		// the reassignment below. Example: [90,80,70,60,50] plus 75 sorts to [90,80,75,70,60,50],
		// and the loop drops 50.
		highscores.Add(score);
		highscores = highscores.OrderByDescending(x => x).ToList();
		while (highscores.Count > 5)
		{
			highscores.RemoveAt(highscores.Count - 1); //Remove last item
		}

		// Chaos is stored under the mode name alone, matching the key used by GetHighScores and
		// SetDefaults.
		if( mode == Globals.ApplicationMode.Chaos )
		{
			m_highScores[mode.ToString()] = highscores;
		}
		else
		{
			m_highScores[mode.ToString() + skill.ToString()] = highscores;
		}



		Save();
	}

	/// <summary>
	/// Returns a new list sorted highest first, so callers can change it freely. The key must
	/// already exist, which SetDefaults and ValidateData provide during loading.
	/// </summary>
	public List<int> GetHighScores(Globals.ApplicationMode mode, Globals.SkillLevels skill)
	{
		return mode == Globals.ApplicationMode.Chaos ? m_highScores[mode.ToString()].OrderByDescending(x => x).ToList()
													 : m_highScores[mode.ToString() + skill.ToString()].OrderByDescending(x => x).ToList();
	}

	public void SetScaleFactor( float scaleFactor ) 
	{
		m_scaleFactor = scaleFactor;
	}
		
	/// <summary>
	/// Index goes straight into the seven game sprites, so valid values are 0 to 6.
	/// </summary>
	public Sprite GetGameShape(int shapeNum)
	{
		return m_shapeTable[shapeNum];
	}

	/// <summary>
	/// The rule table has the no-shape icon at index 0, so it is shifted one place: shape 0 gives
	/// the circle icon at 1, and -1 gives the no-shape icon.
	/// </summary>
	public Sprite GetRuleShape(int shapeNum)
	{
		shapeNum++;
		return m_ruleShapeTable[shapeNum];
	}

	/// <summary>
	/// Two-step lookup: the game color slot picks a raw index from m_colorTable, which then picks
	/// the color. Example: slot 2 with table[2] = 5 returns m_rawColors[5]. A slot out of range or
	/// mapped to -1 returns white, and a -1 mapping is also logged.
	/// </summary>
	public Color GetGameColor(int colorNum)
	{
		if (colorNum >= 0 && colorNum < Globals.NumGameColors && m_colorTable [colorNum] == -1) 
		{
			Debug.Log( "woops: colorNum = " + colorNum);
		}
		if (colorNum >= 0 && colorNum < Globals.NumGameColors && m_colorTable [colorNum] != -1) 
		{
			return m_rawColors [m_colorTable [colorNum]];
		} 
		else 
		{
			return new Color (1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Bounded by Globals.NumColors instead of the game-color count; an out-of-range index returns
	/// white.
	/// </summary>
	public Color GetRawColor(int colorNum)
	{
		if (colorNum >= 0 && colorNum < Globals.NumColors)
		{
			return m_rawColors [colorNum];
		}
		else
		{
			return new Color (1.0f, 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Copies entry by entry over the current length, so the list keeps its size and newTable needs
	/// at least that many entries. Only the color table is saved.
	/// </summary>
	public void SetColorTable(List<int> newTable)
	{
		for (int i = 0; i < m_colorTable.Count; i++)
		{
			m_colorTable [i] = newTable [i];
		}
		SaveColorTable ();
	}

	/// <summary>
	/// Returns a copy so an editor can change the mapping without altering the live one until
	/// SetColorTable.
	/// </summary>
	public List<int> GetColorTableCopy()
	{
		return m_colorTable.ToList();
	}

	public Sprite GetColorButtonSprite( bool open )
	{
		if (open)
		{
			return m_colorButtonOpen;
		}
		else
		{
			return m_colorButtonClosed;
		}
	}
		
	/// <summary>
	/// Order matters: the tables are built, then saved data is loaded, then purchases are wired.
	/// The lists are appended to, so a second call would add a second set of colors and sprites.
	/// </summary>
	public void Initialize()
	{
		InitRawColors ();
		InitSpriteReferences ();

		Load ();

		//==============================
		// Initialize IAP
		m_IAPManager = new IAPManager ();
		m_IAPManager.OnPurchaseCompleteNotification += NotifyPurchaseComplete;
		m_IAPManager.OnPurchaseFailedNotification += NotifyPurchaseFailed;
	}

	/// <summary>
	/// Each color's position is the raw index stored in the color table, so reordering or inserting
	/// entries changes the colors that saved mappings point to.
	/// </summary>
	void InitRawColors()
	{
		m_rawColors.Add(new Color(0, 0, 1));			//blue
		m_rawColors.Add(new Color(1, 0, 0));			//red
		m_rawColors.Add(new Color(0, 1, 0));			//green
		m_rawColors.Add(new Color(1, 0, 1));			//magenta
		m_rawColors.Add(new Color(1, 1, 0));			//yellow
		m_rawColors.Add(new Color(0, 1, 1));			//aqua

		m_rawColors.Add(new Color(255.0f/255.0f, 160.0f/255.0f, 0));		//orange
		m_rawColors.Add(new Color(150.0f/255.0f, 0, 0));					//electric expresso
		m_rawColors.Add(new Color(0, 0, 130.0f/255.0f));					//dark blue
		m_rawColors.Add(new Color(0, 130.0f/255.0f, 0));					//dark green
		m_rawColors.Add(new Color(130.0f/255.0f, 0, 130.0f/255.0f));		//dark magenta
		m_rawColors.Add(new Color(130.0f/255.0f, 130.0f/255.0f, 0));		//ochre

		m_rawColors.Add(new Color(0, 130.0f/255.0f, 130.0f/255.0f));		//dark teal
		m_rawColors.Add(new Color(150.0f/255.0f, 150.0f/255.0f, 1));		//blue light
		m_rawColors.Add(new Color(1, 150.0f/255.0f, 150.0f/255.0f));		//red light
		m_rawColors.Add(new Color(150.0f/255.0f, 1, 150.0f/255.0f));		//green light

		m_rawColors.Add(new Color(1, 150.0f/255.0f, 1));					//magenta light
		m_rawColors.Add(new Color(1, 1, 150.0f/255.0f));					//yellow light
		m_rawColors.Add(new Color(150.0f/255.0f, 1, 1));					//aqua light

		m_rawColors.Add(new Color(170.0f/255.0f, 0.677f, 0.677f));			//greyish-silver


	}

	void InitSpriteReferences()
	{
		// Creates a temporary instance of the prefab only to read its sprite fields, and destroys
		// it after copying the references.
		GameObject spriteStorageObject = Instantiate(Resources.Load<GameObject>("Prefabs/SpriteStorage"));
		SpriteStorage spriteStorage = spriteStorageObject.GetComponent<SpriteStorage>();

		// Seven game shapes in a fixed order; the rule table below repeats that order after the
		// no-shape icon, so rule index equals shape index plus one.
		m_shapeTable.Add(spriteStorage.m_buttonCircle);
		m_shapeTable.Add(spriteStorage.m_buttonCross);
		m_shapeTable.Add(spriteStorage.m_buttonDiamond);
		m_shapeTable.Add(spriteStorage.m_buttonDots);
		m_shapeTable.Add(spriteStorage.m_buttonPlus);
		m_shapeTable.Add(spriteStorage.m_buttonStar);
		m_shapeTable.Add(spriteStorage.m_buttonTriangle);

		m_ruleShapeTable.Add(spriteStorage.m_iconNoShape);
		m_ruleShapeTable.Add(spriteStorage.m_iconCircle);
		m_ruleShapeTable.Add(spriteStorage.m_iconCross);
		m_ruleShapeTable.Add(spriteStorage.m_iconDiamond);
		m_ruleShapeTable.Add(spriteStorage.m_iconDots);
		m_ruleShapeTable.Add(spriteStorage.m_iconPlus);
		m_ruleShapeTable.Add(spriteStorage.m_iconStar);
		m_ruleShapeTable.Add(spriteStorage.m_iconTriangle);

		m_colorButtonOpen = spriteStorage.m_colorButtonOpen;
		m_colorButtonClosed = spriteStorage.m_colorButtonClosed;

		Destroy(spriteStorageObject);
	}

	/// <summary>
	/// Color table first, then settings; each falls back to defaults on first run.
	/// </summary>
	public void Load()
	{
		LoadColorTable ();
		LoadSettings();
	}

	public void Save()
	{
		SaveColorTable();
		SaveSettings();
	}

	/// <summary>
	/// Generates a random whole number from 0 to max, including max in the possible results
	/// </summary>
	/// <returns>The zero to max 'int' including inclusive.</returns>
	/// <param name="max">Max value for the random number returned.</param>
	public int GetRandomIntZeroToIncluding( int max )
	{
		// Next's bound is exclusive, so max + 1 makes max reachable: max 5 gives 0 to 5.
		return m_randomGenerator.Next( max + 1);
	}

	/// <summary>
	/// Generates a whole number between 0 and max, not including max in the possible results.
	/// </summary>
	/// <returns>The zero to not including int.</returns>
	/// <param name="max">Max.</param>
	public int GetRandomIntZeroToNotIncluding( int max )
	{
		// Gives 0 to max - 1; a max of 0 returns 0.
		return m_randomGenerator.Next(max);
	}

	public int GetRandomShapeIndex()
	{
		return m_randomGenerator.Next(m_shapeTable.Count);
	}

	public int GetRandomColorIndex()
	{
		// Picks a random slot and returns the raw color index stored in it, not the slot number.
		return m_colorTable [m_randomGenerator.Next(m_colorTable.Count)];
	}

	// Loads settings from Unity or "local" data sources.
	void LoadSettings()
	{
		// Reset first so the flags don't keep values from an earlier load.
		m_didTutorial = false;
		m_sawChaosTutorial = false;

		string settingsString;

		// If running on WebGL
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			settingsString = PlayerPrefs.GetString(m_settingsKey, null);
		}
		else if (File.Exists(m_settingsFilename))
		{
			// Fills m_savedData from disk, or with defaults if deserializing fails, and that
			// snapshot is then re-encoded as the new stored string.
			LoadSettingsFromFile();

			settingsString = GetBase64EncodedSettings();

			PlayerPrefs.SetString(m_settingsKey, settingsString);
			PlayerPrefs.Save();

			// So we don't repeat this unneeded conversion process on next execution.
			File.Delete(m_settingsFilename);
		}
		else
		{
			settingsString = PlayerPrefs.GetString(m_settingsKey, null);
		}

		if (string.IsNullOrEmpty(settingsString))
		{
			// Set save data to defaults and write defaults to player prefs. NOTE: Only gets executed at application first run.
			m_savedData.SetDefaults();

			settingsString = GetBase64EncodedSettings();

			PlayerPrefs.SetString(m_settingsKey, settingsString);
			PlayerPrefs.Save();
		}

		// Decoding the string, even one just written above, replaces m_savedData, so every path
		// continues from the same kind of input.
		m_savedData = ReadFromBase64EncodedSettings(settingsString);

		// Transfers settings data into member fields.
		CopySettingsFromSaveData();

		// Upgrade: validate the settings data.
		if (!ValidateData())
		{
			settingsString = GetBase64EncodedSettings();

			PlayerPrefs.SetString(m_settingsKey, settingsString);
			PlayerPrefs.Save();

			// In case something was fixed.
			CopySettingsFromSaveData();
		}
	}

	/// <summary>
	/// Any of the three caught exception types falls back to defaults and writes them to
	/// PlayerPrefs through SaveSettings; other exceptions propagate to the caller.
	/// </summary>
	void LoadSettingsFromFile() 
	{
		FileStream file = new FileStream (m_settingsFilename, FileMode.Open);

		try 
		{
			BinaryFormatter binaryFormatter = new BinaryFormatter ();
			m_savedData = (SavedData)binaryFormatter.Deserialize (file);
		} 
		catch (SerializationException exSerial)
		{
			Debug.Log ("Failed to load settings. Reason: " + exSerial.Message);
			m_savedData.SetDefaults();
			CopySettingsFromSaveData();
			file.Close ();
			SaveSettings (); //Save defaults
		} 
		catch (InvalidCastException ex) 
		{
			Debug.Log ("Failed to load settings. Reason: " + ex.Message);
			m_savedData.SetDefaults();
			CopySettingsFromSaveData();
			file.Close ();
			SaveSettings (); //Save defaults
		} 
		catch (TypeLoadException ex) 
		{
			Debug.Log ("Failed to load settings. Reason: " + ex.Message);
			m_savedData.SetDefaults();
			CopySettingsFromSaveData();
			file.Close ();
			SaveSettings (); //Save defaults
		} 
		finally 
		{
			file.Close ();
		}

		file.Close ();
	}

	/// <summary>
	/// Returns false if any member of m_highScores is missing an entry corresponding to one of the proper modes & levels.
	/// Returns true if the data is not missing any required entries.
	/// </summary>
	/// <returns><c>true</c>, if data was validated, <c>false</c> otherwise.</returns>
	bool ValidateData()
	{
		bool changedDictionary = false;

		List< int > outValue;

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Normal.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Normal.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Advanced.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Advanced.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Expert.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Standard.ToString() + Globals.SkillLevels.Expert.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Normal.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Normal.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Advanced.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Advanced.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Expert.ToString(), out outValue ) )
		{
			changedDictionary = true;
			m_highScores.Add(Globals.ApplicationMode.Speed.ToString() + Globals.SkillLevels.Expert.ToString(), new List<int>());
		}

		if( !m_highScores.TryGetValue( Globals.ApplicationMode.Chaos.ToString(), out outValue) )
		{
			changedDictionary = true;
			m_highScores.Add( Globals.ApplicationMode.Chaos.ToString(), new List<int>() );
		}


		if( changedDictionary )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Write save data to PlayerPrefs.
	/// </summary>
	void SaveSettings()
	{
		m_savedData.m_didTutorial = m_didTutorial;
		m_savedData.m_sawChaosTutorial = m_sawChaosTutorial;
		m_savedData.m_highScores = m_highScores;
		m_savedData.m_effectsVolume = m_effectsVolume;
		m_savedData.m_musicVolume = m_musicVolume;
		m_savedData.m_enabledMusicTracks = m_enabledMusicTracks;
		m_savedData.m_nextBootTrack = m_nextBootTrack;

		string base64str = GetBase64EncodedSettings();

		PlayerPrefs.SetString(m_settingsKey, base64str);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Serializes this object and writes it's data to a file.
	/// </summary>
	void WriteSettingsFile()
	{
		FileStream file = new FileStream(m_settingsFilename, FileMode.Create);

		BinaryFormatter binaryFormatter = new BinaryFormatter();

		try
		{
			binaryFormatter.Serialize( file, m_savedData );
		}
		catch (SerializationException exSerial)
		{
			Debug.Log("Failed to save settings. Reason: " + exSerial.Message);
		}
		finally
		{
			file.Close();
		}

		file.Close();
	}

	/// <summary>
	/// Serializes the snapshot into memory, and Base64 turns the bytes into text that PlayerPrefs
	/// can store as a string.
	/// </summary>
	string GetBase64EncodedSettings()
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		using (MemoryStream ms = new MemoryStream())
		{
			binaryFormatter.Serialize(ms, m_savedData);
			return Convert.ToBase64String(ms.ToArray());
		}
	}

	/// <summary>
	/// Inverse of GetBase64EncodedSettings; a string that isn't valid Base64 makes Convert throw a
	/// FormatException.
	/// </summary>
	SavedData ReadFromBase64EncodedSettings(string str)
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
		{
			return (SavedData)binaryFormatter.Deserialize(ms);
		}
	}

	void CopySettingsFromSaveData()
	{
		m_didTutorial = m_savedData.m_didTutorial;
		m_sawChaosTutorial = m_savedData.m_sawChaosTutorial;
		m_highScores = m_savedData.m_highScores;
		m_effectsVolume = m_savedData.m_effectsVolume;
		m_musicVolume = m_savedData.m_musicVolume;
		m_nextBootTrack = m_savedData.m_nextBootTrack;

		// A null track list is replaced with four enabled tracks, so later index access such as
		// SetPrefsForFreeVersion has entries to work on.
		if( m_savedData.m_enabledMusicTracks == null )
		{
			m_enabledMusicTracks = new List<bool>() { true, true, true, true };
		}
		else
		{
			m_enabledMusicTracks = m_savedData.m_enabledMusicTracks;
		}
	}

	string GetBase64EncodedColorTable()
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		using (MemoryStream ms = new MemoryStream())
		{
			binaryFormatter.Serialize(ms, m_colorTable);
			return Convert.ToBase64String(ms.ToArray());
		}
	}

	List<int> ReadColorTableFromBase64EncodedString(string str)
	{
		BinaryFormatter binaryFormatter = new BinaryFormatter();

		using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(str)))
		{
			return (List<int>)binaryFormatter.Deserialize(ms);
		}
	}

	/// <summary>
	/// Same three-source pattern as LoadSettings, but with the color table key and file.
	/// </summary>
	void LoadColorTable()
	{
		string colorTableString;

		// If running on WebGL
		if (Application.platform == RuntimePlatform.WebGLPlayer)
		{
			colorTableString = PlayerPrefs.GetString(m_colorTableKey, null);
		}
		else if( File.Exists( m_colorTableFilename ) )
		{
			LoadColorTableFromFile();

			colorTableString = GetBase64EncodedColorTable();

			PlayerPrefs.SetString(m_colorTableKey, colorTableString);
			PlayerPrefs.Save();

			File.Delete(m_colorTableFilename);
		}
		else
		{
			colorTableString = PlayerPrefs.GetString(m_colorTableKey, null);
		}

		// If we end up here who colorTableString is null or empty, this is first run, setup default color table.
		if (string.IsNullOrEmpty(colorTableString))
		{
			// First run maps each game slot i to raw color i, for Globals.NumGameColors slots.
			for (int i = 0; i < Globals.NumGameColors; ++i)
			{
				m_colorTable.Add(i);
			}

			colorTableString = GetBase64EncodedColorTable();

			PlayerPrefs.SetString(m_colorTableKey, colorTableString);
			PlayerPrefs.Save();
		}

		// The list is always taken from the decoded string, which replaces any list built or read
		// above.
		m_colorTable = ReadColorTableFromBase64EncodedString(colorTableString);
	}

	/// <summary>
	/// Unlike the settings loader, this logs and rethrows, so a bad file stops Load and Initialize.
	/// </summary>
	void LoadColorTableFromFile()
	{
		FileStream file = new FileStream(m_colorTableFilename, FileMode.Open);

		BinaryFormatter binaryFormatter = new BinaryFormatter();

		try
		{
			m_colorTable = (List< int >)binaryFormatter.Deserialize(file);
		}
		catch (SerializationException exSerial)
		{
			Debug.Log("Failed to load color table. Reason: " + exSerial.Message);
			throw;
		}
		finally
		{
			file.Close();
		}
	}

	/// <summary>
	/// Writes only the color table and leaves settings untouched.
	/// </summary>
	void SaveColorTable()
	{
		string colorTableString = GetBase64EncodedColorTable();

		PlayerPrefs.SetString(m_colorTableKey, colorTableString);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Disk counterpart of SaveColorTable; serialization errors are logged and rethrown.
	/// </summary>
	void SaveColorTableFile()
	{
		FileStream file = new FileStream(m_colorTableFilename, FileMode.Create);

		BinaryFormatter binaryFormatter = new BinaryFormatter();

		try
		{
			binaryFormatter.Serialize(file, m_colorTable);
		}
		catch (SerializationException exSerial)
		{
			Debug.Log("Failed to save color table. Reason: " + exSerial.Message);
			throw;
		}
		finally
		{
			file.Close();
		}
	}
}
