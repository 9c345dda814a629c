/*
 * Builds one world's hub area from save data: whether the door is open, the star and
 * full-discovery tallies, the survival distance, each level's labels, star and barrier, and the
 * music and aura barriers. SetUpWorld runs on Start and can run again after save data changes. It
 * calls SetUpLevel for each level, then UnlockPermaAura and UpdateAura. A level state of 1 or more
 * counts as reachable, a state above 1 adds to the star tally, and exactly 2 lights the level's
 * star.
 */
using UnityEngine;
using TMPro;

public class ShellLevelSelect : MonoBehaviour {

    public LevelManager.LevelWorlds LevelWorld;

    public WallController AuraBarrier;
    public GameObject AuraRemoveTxt;

    public WallController MusicBarrier;

    public Transform WorldDoor;
    public WallController WorldDoorWall;

    public TMP_Text DiscoverStarText;
    public TMP_Text LevelStarText;
    public TMP_Text SurvivalDistanceText;

    public TMP_Text[] LevelDiscoverTexts;
    public StarController[] LevelStars;
    public TMP_Text[] LevelTimerTexts;
    public WallController[] LevelBarriers;

    private bool worldUnlocked = false;
    private int currentLevelState;
    
    void Start () {
        SetUpWorld();
	}

    public void SetUpWorld()
    {
        // World1 always counts as unlocked. If its level 1 state is below 1, initial world data is
        // written first. Worked out afresh each time, so a reset save shuts the door again.
        worldUnlocked = false;
        if (LevelWorld == LevelManager.LevelWorlds.World1)
        {
            if (SaveManager.GetLevelState(1, 1) < 1)
            {
                SaveManager.SetWorldData(1, 1, 1, 0, 0, 0);
            }
            worldUnlocked = true;
        }
        else if (SaveManager.GetLevelState((int)LevelWorld, 1) > 0)
        {
            worldUnlocked = true;
        }

        //Set World Active based on play status
        if ((int)LevelWorld < (GameManager.Inst.DevBuildCap + 1))
        {
            if (WorldDoor != null)
            {
                WorldDoor.gameObject.SetActive(worldUnlocked);
                WorldDoor.GetComponent<Animator>().SetBool("isDoorOpen", worldUnlocked);
            }

            if (WorldDoorWall != null)
                WorldDoorWall.GetComponent<Animator>().SetBool("showCollision", !worldUnlocked);

            //Star Status
            int starsEarned = 0;
            int discoverEarned = 0;
            // Tallies are always out of eight. For example, states 2,2,1,0,... give "2/8" stars,
            // and discoveries 100,40,0,... give "1/8".
            for (int i = 1; i <= 8; i++)
            {
                if (SaveManager.GetLevelState((int)LevelWorld, i) > 1)
                    starsEarned += 1;

                if (SaveManager.GetDiscovery((int)LevelWorld, i) >= 100)
                    discoverEarned += 1;
            }

            if (LevelStarText != null)
                LevelStarText.text = starsEarned.ToString() + "/8";
            if (DiscoverStarText)
                DiscoverStarText.text = discoverEarned.ToString() + "/8";

            if (SurvivalDistanceText)
            {
                SurvivalDistanceText.text = SaveManager.SavedSurvivalDistance((int)LevelWorld).ToString()+"M";
            }
        }

        if (MusicBarrier != null)
            MusicBarrier.gameObject.SetActive(!GameManager.Inst.HideMusicBarriers);

        // The music barrier lifts only when level 8's state is exactly 2, and in a Demo build only
        // for World1.
        if (!GameManager.Inst.HideMusicBarriers)
        {
            if ((int)LevelWorld < (GameManager.Inst.DevBuildCap + 1))
            {
                int starCount = SaveManager.GetLevelState((int)LevelWorld, 8);
                if (starCount == 2)
                {
                    //if it is the demo, only remove music wall for World1
                    if ((GameManager.Inst.BuildType != GameManager.GameBuildTypes.Demo || LevelWorld == LevelManager.LevelWorlds.World1) && MusicBarrier != null)
                        MusicBarrier.gameObject.SetActive(false);
                }
            }
        }
        
        //Setup Levels
        for (int i = 1; i <= GameManager.Inst.WorldCounts[(int)LevelWorld - 1]; i++)
        {
            // WorldCounts is indexed by the world's number minus one, and levels run from 1 up to
            // that count.
            SetUpLevel(i);
        }

        UnlockPermaAura((int)LevelWorld);

        UpdateAura();
    }

    /// <summary>
    /// Arrays are indexed by id minus one, so level 1 uses element 0. A non-empty
    /// LevelDiscoverTexts or LevelStars array needs an entry for every level. The star needs state
    /// 2, and the secret star also needs 100% discovery.
    /// </summary>
    public void SetUpLevel(int id)
    {
        currentLevelState = SaveManager.GetLevelState((int)LevelWorld, id);

        if (LevelDiscoverTexts.Length > 0)
            LevelDiscoverTexts[id - 1].text = SaveManager.GetDiscovery((int)LevelWorld, id)+"%";
        
        if (LevelTimerTexts.Length > 0 && LevelTimerTexts[id-1] != null)
            LevelTimerTexts[id - 1].text = SaveManager.GetLevelTimeText((int)LevelWorld, id);

        if (LevelStars.Length > 0)
        {
            bool hasStar = false;
            bool hasSecretStar = false;

            StarController currentStar = LevelStars[id - 1];
            if (currentLevelState == 2)
            {
                hasStar = true;
                if (SaveManager.GetDiscovery((int)LevelWorld, id) >= 100)
                    hasSecretStar = true;
            }

            currentStar.SetupUi(hasStar, hasSecretStar);
        }
        
        // Each level's barrier opens once the next level's state reaches 1. The last level has no
        // barrier, so LevelBarriers needs one entry fewer than the level count.
        if (id < GameManager.Inst.WorldCounts[(int)LevelWorld - 1])
        {
            if (SaveManager.GetLevelState((int)LevelWorld, id + 1) >= 1)
                LevelBarriers[id - 1].gameObject.SetActive(false);
            else
                LevelBarriers[id - 1].gameObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Hides the aura barrier when the world's first eight discovery values all equal exactly 100,
    /// and always hides it when HideAuraBarriers is set. The saved string must hold at least eight
    /// comma-separated integers; for example, "100,100,100,100,100,100,100,80" keeps the barrier
    /// up.
    /// </summary>
    public void UnlockPermaAura(int worldId)
    {
        if (AuraBarrier == null) return;

        bool unlockedAura = true;
        string discoverString = SaveManager.SavedDiscoveryData(worldId);

        string[] discoverArray = discoverString.Split(',');

        AuraBarrier.gameObject.SetActive(true);

        if (!GameManager.Inst.HideAuraBarriers)
        {
            for (int i = 0; i < 8; i++)
            {
                if (int.Parse(discoverArray[i]) != 100)
                    unlockedAura = false;
            }
        }

        AuraBarrier.gameObject.SetActive(!unlockedAura);
    }

    /// <summary>
    /// Shows the removal hint only when the player's permanent aura equals this world's color id.
    /// </summary>
    public void UpdateAura()
    {
        if (AuraRemoveTxt != null)
        {
            AuraRemoveTxt.SetActive(false);
            if (GameManager.Inst.PlayerPermAura == GameManager.Inst.AllWorldData[(int)LevelWorld - 1].ColorId)
                AuraRemoveTxt.SetActive(true);
        }
    }
}
