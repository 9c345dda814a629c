using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using BeautifyEffect;
using DarkTonic.MasterAudio;

/// <summary>
/// Game-wide singleton that outlives scene loads. Holds the build type, the world table and the
/// permanent aura. World arrays are zero-based, so world n is entry n - 1.
/// </summary>
public class GameManager : MonoBehaviour
{
    public enum GameBuildTypes
    {
        Demo,
        TrialFull,
        Dev
    }

    [System.Serializable]
    public class LevelInfo
    {
        // Points that fill the results screen's score bar.
        public int LevelPoints = 1000;
    }

    [System.Serializable]
    public class WorldData
    {
        public string WorldName;
        public int ColorId;
        public LevelInfo[] LevelInfoData;

        public WorldData(string worldName, int colorId)
        {
            WorldName = worldName;
            ColorId = colorId;
            LevelInfoData = new LevelInfo[8];
            for (int i = 0; i < LevelInfoData.Length; i++)
            {
                LevelInfoData[i] = new LevelInfo();
            }
        }
    }

    private static GameManager _instance;

    public static GameManager Inst
    {
        get { return _instance; }
    }

    public GameBuildTypes BuildType;
    public int DevBuildCap = 8;
    public bool HideMusicBarriers;
    public bool HideAuraBarriers;
    [HideInInspector]
    public int PlayerPermAura = -1;

    // World n is drawn in colour n - 1 of LevelManager.LevelColors.
    public WorldData[] AllWorldData = new WorldData[]
    {
        new WorldData("Red World", 0),
        new WorldData("Orange World", 1),
        new WorldData("Yellow World", 2),
        new WorldData("Green World", 3),
        new WorldData("Teal World", 4),
        new WorldData("Blue World", 5),
        new WorldData("Purple World", 6),
        new WorldData("Pink World", 7)
    };
    public int[] WorldCounts = new int[] { 8, 8, 8, 8, 8, 8, 8, 8 };
    public int[] WorldColors = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        // The options saved by ShellOptions apply when the game starts; a missing key leaves the
        // default. Quality is set here, before ShellOptions.SetUp saves the level it finds.
        if (PlayerPrefs.HasKey("QualityStatus"))
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QualityStatus"), true);
        SceneManager.sceneLoaded += applyBloom;
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("Music", 1) < 1)
            MasterAudio.MuteAllPlaylists();

        if (PlayerPrefs.GetInt("SoundFx", 1) < 1)
        {
            MasterAudio.MuteBus("Player");
            MasterAudio.MuteBus("Game");
            MasterAudio.MuteBus("UI");
        }
    }

    void applyBloom(Scene scene, LoadSceneMode mode)
    {
        Beautify beautify = FindObjectOfType<Beautify>();
        if (beautify != null)
        {
            beautify.bloom = PlayerPrefs.GetInt("Bloom", 1) > 0;
            beautify.enabled = QualitySettings.GetQualityLevel() > 1;
        }
    }

    /// <summary>
    /// Vibrates only when the Vibrate option is on. The device takes no length, so the time is
    /// only a hint.
    /// </summary>
    public void Vibrate(float vibrateTime = 0.1f)
    {
        if (PlayerPrefs.GetInt("Vibrate", 0) > 0)
        {
            Handheld.Vibrate();
        }
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// Points as display text with thousands separators, e.g. 12345 gives "12,345".
    /// </summary>
    public string GetPoints(int points)
    {
        return points.ToString("N0", CultureInfo.InvariantCulture);
    }
}
