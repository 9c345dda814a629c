using UnityEngine;

/// <summary>
/// Progress and totals kept in PlayerPrefs. Worlds are the LevelManager.LevelWorlds values (1 to 9)
/// and levels start at 1. Per level, state and stars keep the highest value; a 0 passed for
/// discovery, time or points keeps what is saved, discovery and points keep the highest and time
/// keeps the best.
/// </summary>
public static class SaveManager
{
    const int LevelsPerWorld = 8;

    #region Totals
    public static int PlayerPelletSaved
    {
        get { return PlayerPrefs.GetInt("PlayerPellets", 0); }
        set { PlayerPrefs.SetInt("PlayerPellets", value); }
    }

    public static int PlayerTotalPellets
    {
        get { return PlayerPrefs.GetInt("PlayerTotalPellets", 0); }
        set { PlayerPrefs.SetInt("PlayerTotalPellets", value); }
    }

    public static int PlayerStarsSaved
    {
        get { return PlayerPrefs.GetInt("PlayerStars", 0); }
        set { PlayerPrefs.SetInt("PlayerStars", value); }
    }

    public static int PlayerDeathsSaved
    {
        get { return PlayerPrefs.GetInt("PlayerDeaths", 0); }
        set { PlayerPrefs.SetInt("PlayerDeaths", value); }
    }

    public static int PlayerEnemiesSaved
    {
        get { return PlayerPrefs.GetInt("PlayerEnemies", 0); }
        set { PlayerPrefs.SetInt("PlayerEnemies", value); }
    }

    public static int PlayerAurasSaved
    {
        get { return PlayerPrefs.GetInt("PlayerAuras", 0); }
        set { PlayerPrefs.SetInt("PlayerAuras", value); }
    }

    public static float PlayerTimeSaved
    {
        get { return PlayerPrefs.GetFloat("PlayerTime", 0f); }
        set { PlayerPrefs.SetFloat("PlayerTime", value); }
    }

    /// <summary>
    /// Total play time as hours:minutes:seconds, e.g. 3725 gives "1:02:05".
    /// </summary>
    public static string PlayerTimeText
    {
        get
        {
            int seconds = Mathf.FloorToInt(PlayerTimeSaved);
            return (seconds / 3600).ToString() + ":" + (seconds / 60 % 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }
    }

    /// <summary>
    /// The level to continue from, as world * 10 + level; 11 before any progress.
    /// </summary>
    public static int PlayerLevelSaved
    {
        get { return PlayerPrefs.GetInt("PlayerLevel", 11); }
        set { PlayerPrefs.SetInt("PlayerLevel", value); }
    }

    public static int PlayerHitPoints
    {
        get { return PlayerPrefs.GetInt("PlayerHitPoints", 3); }
        set { PlayerPrefs.SetInt("PlayerHitPoints", value); }
    }

    public static int PlayerAuraTimeLevelSaved
    {
        get { return PlayerPrefs.GetInt("PlayerAuraTimeLevel", 0); }
        set { PlayerPrefs.SetInt("PlayerAuraTimeLevel", value); }
    }

    public static int PlayerShapeSaved
    {
        get { return PlayerPrefs.GetInt("PlayerShape", 0); }
        set { PlayerPrefs.SetInt("PlayerShape", value); }
    }

    public static bool PlayerSpinOnSaved
    {
        get { return PlayerPrefs.GetInt("PlayerSpinOn", 0) > 0; }
        set { PlayerPrefs.SetInt("PlayerSpinOn", value ? 1 : 0); }
    }

    public static bool PlayerColorOnSaved
    {
        get { return PlayerPrefs.GetInt("PlayerColorOn", 0) > 0; }
        set { PlayerPrefs.SetInt("PlayerColorOn", value ? 1 : 0); }
    }

    public static bool RainbowAuraOnSaved
    {
        get { return PlayerPrefs.GetInt("RainbowAuraOn", 0) > 0; }
        set { PlayerPrefs.SetInt("RainbowAuraOn", value ? 1 : 0); }
    }
    #endregion

    #region Levels
    static string LevelKey(int worldId, int levelId, string data)
    {
        return "World" + worldId.ToString() + "_Level" + levelId.ToString() + "_" + data;
    }

    /// <summary>
    /// 0 locked, 1 open, 2 done.
    /// </summary>
    public static int GetLevelState(int worldId, int levelId)
    {
        return PlayerPrefs.GetInt(LevelKey(worldId, levelId, "State"), 0);
    }

    public static int GetLevelStars(int worldId, int levelId)
    {
        return PlayerPrefs.GetInt(LevelKey(worldId, levelId, "Stars"), 0);
    }

    public static int GetDiscovery(int worldId, int levelId)
    {
        return PlayerPrefs.GetInt(LevelKey(worldId, levelId, "Discovery"), 0);
    }

    public static string GetLevelTimeText(int worldId, int levelId)
    {
        return TimeText(PlayerPrefs.GetFloat(LevelKey(worldId, levelId, "Time"), 0f));
    }

    public static string GetTime100(int worldId, int levelId)
    {
        return TimeText(PlayerPrefs.GetFloat(LevelKey(worldId, levelId, "Time100"), 0f));
    }

    public static void SetTime100Time(int worldId, int levelId, float time)
    {
        keepBestTime(LevelKey(worldId, levelId, "Time100"), time);
    }

    /// <summary>
    /// Saves a level with its time, as the level's exit does.
    /// </summary>
    public static void SetWorldData(int worldId, int levelId, int state, int stars, int discovery, float time)
    {
        SetWorldData(worldId, levelId, state, stars, discovery);
        keepBestTime(LevelKey(worldId, levelId, "Time"), time);
    }

    /// <summary>
    /// Saves a level with its points, as the results screen does.
    /// </summary>
    public static void SetWorldData(int worldId, int levelId, int state, int stars = 0, int discovery = 0, int points = 0)
    {
        keepHighest(LevelKey(worldId, levelId, "State"), state);
        keepHighest(LevelKey(worldId, levelId, "Stars"), stars);
        keepHighest(LevelKey(worldId, levelId, "Discovery"), discovery);
        keepHighest(LevelKey(worldId, levelId, "Points"), points);
    }

    static void keepHighest(string key, int value)
    {
        if (value > PlayerPrefs.GetInt(key, 0))
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    static void keepBestTime(string key, float time)
    {
        float saved = PlayerPrefs.GetFloat(key, 0f);
        if (time > 0 && (saved <= 0 || time < saved))
        {
            PlayerPrefs.SetFloat(key, time);
        }
    }

    /// <summary>
    /// Minutes:seconds with one decimal as the level timer shows it, e.g. 75.3 gives "1:15.3"; empty
    /// when no time is saved.
    /// </summary>
    static string TimeText(float time)
    {
        if (time <= 0)
        {
            return "";
        }
        int minutes = Mathf.FloorToInt(time / 60);
        float seconds = time - minutes * 60;
        return minutes.ToString() + ":" + (seconds < 10 ? "0" : "") + seconds.ToString("f1");
    }
    #endregion

    #region Worlds
    /// <summary>
    /// One comma-separated entry per level of the world, e.g. "100,35,0,0,0,0,0,0".
    /// </summary>
    public static string SavedDiscoveryData(int worldId)
    {
        string data = GetDiscovery(worldId, 1).ToString();
        for (int l = 2; l <= LevelsPerWorld; l++)
        {
            data += "," + GetDiscovery(worldId, l).ToString();
        }
        return data;
    }

    public static string SavedPointsData(int worldId)
    {
        string data = PlayerPrefs.GetInt(LevelKey(worldId, 1, "Points"), 0).ToString();
        for (int l = 2; l <= LevelsPerWorld; l++)
        {
            data += "," + PlayerPrefs.GetInt(LevelKey(worldId, l, "Points"), 0).ToString();
        }
        return data;
    }

    public static int SavedSurvivalDistance(int worldId)
    {
        return PlayerPrefs.GetInt("World" + worldId.ToString() + "_SurvivalDistance", 0);
    }

    /// <summary>
    /// Keeps the longest distance.
    /// </summary>
    public static void SetSurvivalDistance(int worldId, int distance)
    {
        keepHighest("World" + worldId.ToString() + "_SurvivalDistance", distance);
    }
    #endregion
}
