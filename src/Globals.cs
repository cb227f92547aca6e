/// <summary>
/// Holds the game's shared enums and constants: menu, timer, scene and fading states, skill levels,
/// play modes, audio, achievement and stat identifiers, and the sizes used by menus and layout.
/// </summary>
public class Globals
{
    public enum MenuStates
    {
        MainMenu, SkillSelectMenu, ScoresMenu, OptionsMenu, ColorblindMenu, TrackSelectMenu, CreditsMenu, SupportUsMenu, StartGame
    };

    public const string VersionNumber = "1.5.6";

    public enum TimerStates{
        InitialWait, Counting, Preview, Paused
    }

    public enum SkillLevels{
        Normal, Advanced, Expert
    }

    public enum SceneStates{
        TitleScreen, GameScreen
    }

    public enum ApplicationMode{
        Standard, Speed, Chaos
    }

    public enum ItemTestResult{
        Neutral,
        Correct,
        Error
    }

    public enum MenuFadingStates{
        NotFading,
        FadingOut,
        FadingIn
    }

    public enum Music{
        CygnusLoop1,
        CygnusLoop2,
        CygnusLoop3,
        CygnusLoop4,
        /// <summary>
        /// Count is last, so its value equals the number of tracks, 4.
        /// </summary>
        Count
    }

    public enum SFX{
        Multiplier,
        MultiplierReset,
        Neutral,
        TimerWarning,
        Error,
        MenuSelect,
        MenuBack,
        MenuBigSelect
    }

    public enum Achievements{
        ThatWasEasy,
        StandardPointFreak1,
        StandardPointFreak2,
        StandardPointFreak3,
        NormalSpeedDemon,
        AdvancedSpeedDemon,
        ExpertSpeedDemon,
        SpeedyPerfectionist1,
        SpeedyPerfectionist2,
        SpeedyPerfectionist3,
        FirstSteponthePathToEnlightenment,
        ZenInitiate,
        ZenAdept,
        ZenAscendant,
        ZenPathfinder,
        ZenMaster,
        /// <summary>
        /// Count equals the number of achievements, 16.
        /// </summary>
        Count
    }

    public enum Stats{
        Mistake,
        ChangeTrackSetting,
        ChangeColorSetting,
        /// <summary>
        /// Count equals the number of stats, 3.
        /// </summary>
        Count
    }

    public const int ChaosLifeBonus = 1000;
    /// <summary>
    /// Size of the colorblind grid. NumGameColors is the number of slots chosen from it.
    /// </summary>
    public const int NumColors = 20;
    public const int NumGameColors = 6;
    public const int NumGameShapes = 7;
    /// <summary>
    /// Canvas width that gives BackgroundScroller a scale factor of exactly 1.
    /// </summary>
    public const float ReferenceScreenWidth = 640.0f;

    public const int MaxLives = 3;
}
