/*
 * Runs one level as a singleton. Awake keeps the first instance, hides the map camera and player
 * template, and loads the GUI scene additively except for Shell. Start builds boss or survival
 * layouts from LevelSection prefabs, may upgrade auras to rainbow, and enters the maze, or opens
 * the shell screen. Each section sits OffsetDistance further along z than the previous one, joined
 * by linking PathEnd.UpNode to the next PathStart.DownNode. Stars, discovered pellets and a
 * tenth-second timer are written to SaveManager and analytics by ExitMaze or ExitSurvival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using DarkTonic.MasterAudio;

public class LevelManager : MonoBehaviour {

    private static LevelManager _instance; // This is the field. It is private and static.

    public static LevelManager Inst { // getter-only property
        get { return _instance; }
    }

    /// <summary>
    /// TimerGo counts only while the state is neither Pause nor Map, and stops for good once the
    /// state is End.
    /// </summary>
    public enum LevelStates {
        Start, Playing, End, Pause, Map
    }
    public LevelStates LevelState;

    public enum LevelTypes
    { Standard, Boss, Bonus, Tutorial, Hidden, Shell, Survival, MegaBoss}
    public LevelTypes LevelType;

    public enum LevelColors {
        /// <summary>
        /// Rainbow is 12, so any list indexed by colour id, such as AllColorMaterials, needs at
        /// least 13 entries wherever that id is used as an index.
        /// </summary>
        Red, Orange, Yellow, Green, Cyan, Blue, Purple, Pink, Rainbow = 12
    }

    public enum LevelWorlds {
        /// <summary>
        /// Code here subtracts one from this id to index GameManager's per-world arrays (World1 is
        /// entry 0) and passes the unshifted id to SaveManager.
        /// </summary>
        Tutorial, World1, World2, World3, World4, World5, World6, World7, World8, RainbowWorld
    }
    public LevelWorlds LevelWorldId;

    /// <summary>
    /// Values of 0 or below skip every save write in EnterMaze and ExitMaze and make ConvertTimer
    /// return an empty string.
    /// </summary>
    public int LevelId = 1;
    public LoadingManager.LoadingVisual LoadingVisIn;
    public LoadingManager.LoadingVisual LoadingVisOut;
    public Camera LevelMapCamera;
    public GameObject PlayerTemp;
    public Vector2 GridBottomLeft;
    public Vector2 GridTopRight;
    public GUITutorial.TutorialLocations TutorialLoc;
    public LanvoRa.CinematicManager LevelCinematics;
    public Material ColorMaterial;
    public List<Vector2> LevelColorUVs = new List<Vector2>();
    public List<Color> LevelFXColors = new List<Color>();
    /// <summary>
    /// The index is the colour id: GetColorId searches this list, while HiddenTrigger.ColorCheck
    /// and SpawnAnotherSection index it directly.
    /// </summary>
    public List<Material> AllColorMaterials = new List<Material>();
    public string[] LevelColorNames;
    /// <summary>
    /// SetupBossLevel places LevelSectionTotal - 1 sections, then one more matched to the end
    /// section, so the default 3 gives start, three random sections, end.
    /// </summary>
    public int LevelSectionTotal = 3;
    public LevelSection StartLevelSection;
    public List<LevelSection> LevelSections = new List<LevelSection>();
    public LevelSection EndLevelSection;
    public PathController[] WorldStartNode;
    public List<Material> EnemyRingMaterials = new List<Material>();
    public GameObject FullGameBarrier;

    /// <summary>
    /// Tail of the chain built so far. Each new section is placed after it and then becomes it, and
    /// SpawnAnotherSection continues from where SetupRandomLevel stopped.
    /// </summary>
    LevelSection lastLevelSection;
    /// <summary>
    /// Index of the last boss pick, which the next pick must differ from. It starts at 0, so index
    /// 0 is also excluded from the first pick.
    /// </summary>
    int previousLevelSectionId;
    /// <summary>
    /// Holds three copies of every LevelSections template, named
    /// LevelSection_&lt;index&gt;-&lt;copy&gt;, which the survival picks find by name.
    /// </summary>
    List<GameObject> LevelSectionObjectPool = new List<GameObject>();
    /// <summary>
    /// Sent with ExitMaze's analytics; ExitSurvival sends LevelDeaths only.
    /// </summary>
    [HideInInspector] public int LevelDeaths, LevelAuras, EnemyDeaths;

    //Map Setup
    public GameObject WallStandard, WallOuter, PillarPlain, PillarCorner, PillarIntersection, PillarSquare;
    public float ColorGridWidth = 1f, ColorGridHieght = 1f;

    int _starsCollected;
    /// <summary>
    /// _discoverCollected only grows, through the DiscoverAmount setter.
    /// </summary>
    float _discoverTotal, _discoverCollected;
    int _levelPoints;
    float _levelTimer;

    public int StarsCollected {
        get { return _starsCollected; }
        set { _starsCollected = value; }
    }

    public float DiscoverTotal {
        get { return _discoverTotal; }
        set { _discoverTotal = value; }
    }

    public int DiscoverAmount {
        // The getter gives a floored percentage, e.g. 7 of 9 collected gives floor(77.7) = 77. The
        // setter adds instead of assigning, so DiscoverAmount = 1 counts one more pellet.
        get { return Mathf.RoundToInt(Mathf.Floor(_discoverCollected / _discoverTotal * 100f)); }
        set { _discoverCollected += value; }
    }
    public int DiscoverCount {
        // The raw collected count, rounded, used as the survival pellet total.
        get { return Mathf.RoundToInt(_discoverCollected); }
    }

    public int LevelPoints {
        get { return _levelPoints; }
        set { _levelPoints = value; }
    }

    public float LevelTimer {
        get { return _levelTimer; }
        set { _levelTimer = value; }
    }

    /// <summary>
    /// Formats LevelTimer as minutes:seconds with one decimal and a zero-padded seconds field, e.g.
    /// 75.3 gives "1:15.3" and 5.3 gives "0:05.3". It returns "" when LevelId or the timer is not
    /// positive.
    /// </summary>
    public string ConvertTimer() {
        string convertedTime = "";
        int minutes = 0;
        float seconds = 0;
        if(LevelId > 0) {
            if (LevelTimer > 0) {
                // Rounded to the tenth shown first, so 59.97 gives "1:00.0" and 9.97 "0:10.0".
                float timer = Mathf.RoundToInt(LevelTimer * 10) / 10f;
                if (timer >= 60) {
                    minutes = Mathf.FloorToInt(timer / 60);
                }
                convertedTime = minutes.ToString() + ":";
                if (timer - (minutes * 60) < 10) {
                    convertedTime += "0";
                }
                seconds = timer - (minutes * 60);
                // ToString("f1") uses the current culture's decimal separator.
                convertedTime += Mathf.Abs(seconds).ToString("f1");
            }
        }
        return convertedTime;
    }


    /// <summary>
    /// Draws one rectangle in the XZ plane at each height 1 to 6, coloured LevelFXColors[1] to [6],
    /// framing the grid padded by 10 on x, 20 below and 18 above on z; LevelFXColors needs at least
    /// seven entries.
    /// </summary>
    void OnDrawGizmosSelected() {
        for (int c = 1; c <= 6; c++) {
            Gizmos.color = LevelFXColors[c];
            Gizmos.DrawLine(new Vector3(GridBottomLeft.x - 10, c, GridBottomLeft.y - 20), new Vector3(GridBottomLeft.x - 10, c, GridTopRight.y + 18));
            Gizmos.DrawLine(new Vector3(GridTopRight.x + 10, c, GridBottomLeft.y - 20), new Vector3(GridTopRight.x + 10, c, GridTopRight.y + 18));
            Gizmos.DrawLine(new Vector3(GridBottomLeft.x - 10, c, GridTopRight.y + 18), new Vector3(GridTopRight.x + 10, c, GridTopRight.y + 18));
            Gizmos.DrawLine(new Vector3(GridBottomLeft.x - 10, c, GridBottomLeft.y - 20), new Vector3(GridTopRight.x + 10, c, GridBottomLeft.y - 20));
        }
    }

    void Awake() {
        if (_instance != null) {
            // If the _instance has already been set, then we shouldn't create another
            Destroy(gameObject);
            return;
        }
        // Otherwise, set the _instance to the instantiated instance
        _instance = this;
        if(LevelMapCamera != null) {
            LevelMapCamera.gameObject.SetActive(false);
            LevelMapCamera.enabled = false;
        }
        if(LevelType != LevelTypes.Shell) {
            // Additive, so this level stays loaded. The sceneLoaded handler added in OnEnable is
            // already registered and runs LoadingScreenGo for this load.
            SceneManager.LoadScene("GUI", LoadSceneMode.Additive);
        }        
        PlayerTemp.SetActive(false);
    }

    void OnEnable() {
        // Removed again in OnDisable, so a disabled or destroyed manager is not called on later
        // scene loads.
        SceneManager.sceneLoaded += LoadingScreenGo;
    }

    void OnDisable() {
        SceneManager.sceneLoaded -= LoadingScreenGo;
    }

	// Use this for initialization
	void Start () {
        // Boss and survival layouts are built before EnterMaze sets Playing and starts the timer.
        if(LevelType != LevelTypes.Shell) {
            if (LevelType == LevelTypes.Boss) {
                SetupBossLevel();
            } else if (LevelType == LevelTypes.Survival) {
                SetupRandomLevel();
            }

            if (SaveManager.RainbowAuraOnSaved) {
                UpgradeAurasToRainbow();
            }

            EnterMaze();
            // The event name is the world's name from AllWorldData[world id - 1] plus the level
            // id, e.g. World2 level 3 reads entry 1 and ends in " 3".
            AnalyticsEvent.LevelStart(GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " " + LevelId.ToString());
        } else {
            StartShellScreen();
            AnalyticsEvent.LevelStart("Shell");
        }
	}

    void LoadingScreenGo(Scene scene, LoadSceneMode mode) {
        // Runs on each scene load while enabled and plays the loading screen's exit visual when a
        // LoadingManager exists.
        if (LoadingManager.Inst) {
            LoadingManager.Inst.LoadingOut(LoadingVisIn);
        }
    }

    ////////////////////////////////////////////////////////////
    //Level State Calls
    ////////////////////////////////////////////////////////////

    //Get Color ID by Material
    public int GetColorId(Material sentMaterial) {
        // Linear scan that keeps the last match, so with duplicate materials the highest index
        // wins; -1 when absent or the list is empty.
        int sentColorId = -1;
        for (int s = 0; s < AllColorMaterials.Count; s++) {
            if (AllColorMaterials[s] == sentMaterial) {
                sentColorId = s;
            }
        }
        return sentColorId;
    }

    public int GetColorId(string colorName) {
        // Same scan on material names: the last equal name wins, -1 if none matches.
        int sentColorId = -1;
        for (int s = 0; s < AllColorMaterials.Count; s++) {
            if (AllColorMaterials[s].name == colorName) {
                sentColorId = s;
            }
        }
        return sentColorId;
    }

    public void StartTimer() {
        // Reset before the coroutine starts, so each call counts from zero.
        LevelTimer = 0;
        StartCoroutine("TimerGo");
    }

    /// <summary>
    /// After a one-second delay, adds 0.1 per 0.1 s of scaled time, so LevelTimer is a tenth-second
    /// count. It stalls while paused or on the map and ends once the state is End.
    /// </summary>
    IEnumerator TimerGo() {
        yield return new WaitForSeconds(1f);
        while (LevelState != LevelStates.End) {
            while (LevelState == LevelStates.Pause || LevelState == LevelStates.Map) {
                yield return null;
            }
            LevelTimer += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;
    }

    public void StartShellScreen() {
        // Fades to the first audio snapshot over 1.5 seconds and lets the player move at once.
        LoadingManager.Inst.GameAudioSnapshots[0].TransitionTo(1.5f);
        PlayerManager.Inst.PlayerMovement = true;
        LevelState = LevelStates.Playing;
        //Enable Demo Barrier
        if(GameManager.Inst != null) {
            if(GameManager.Inst.BuildType == GameManager.GameBuildTypes.TrialFull) {
                FullGameBarrier.SetActive(false);
            } else if(GameManager.Inst.BuildType == GameManager.GameBuildTypes.Demo) {
                FullGameBarrier.SetActive(true);
            } else {
                FullGameBarrier.SetActive(false);
            }
        }
    }

    public void SetMapViewArea() {
        // Survival only: fits the map grid's z range to the node the pause started from, e.g. node
        // z 100 with OffsetDistance 40 gives bottom 60 and top 140. Closer to the start than one
        // offset, the bottom sits only 6 below the node.
        if(LevelType == LevelTypes.Survival) {
            Vector3 startPos = PathManager.Inst.PathList[HudManager.Inst.GUIPause.pauseFromNodeId].transform.position;
            if(startPos.z >= StartLevelSection.OffsetDistance) {
                GridBottomLeft = new Vector2(GridBottomLeft.x, startPos.z - 40f);
            } else {
                GridBottomLeft = new Vector2(GridBottomLeft.x, startPos.z - 6f);
            }
            GridTopRight = new Vector2(GridTopRight.x, startPos.z + StartLevelSection.OffsetDistance);
        }
    }

    public void SetupBossLevel() {
        //Start First Section
        int randomPick = 0;
        Transform tempTrans;
        LevelSection NextLevelSection;

        int tempsafety = 0;

        StartLevelSection.transform.position = Vector3.zero;
        lastLevelSection = StartLevelSection;
        for (int i = 0; i < LevelSectionTotal-1; i++) {
            // Float Random.Range is inclusive, so 0 to Count-0.5 rounds to indices 0 to Count-1.
            // Index 0 only gets 0 to 0.5, half the width of the other indices.
            randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
            tempsafety = 0;
            // LevelSections must hold a section other than the previous pick whose entrance
            // matches the tail's exit for this loop to finish.
            while (randomPick == previousLevelSectionId || LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation) {
                randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                tempsafety++;
            }

            tempTrans = lastLevelSection.transform;
            // Boss sections are new instances of the templates, placed OffsetDistance along z from
            // the tail with its rotation, e.g. tail z 0 and offset 40 puts the new one at z 40.
            NextLevelSection = Instantiate(LevelSections[randomPick], tempTrans.position+new Vector3(0,0,lastLevelSection.OffsetDistance), tempTrans.rotation);
            NextLevelSection.gameObject.SetActive(true);
            // Linking both directions lets path movement cross the seam forward through UpNode and
            // back through DownNode.
            lastLevelSection.PathEnd.UpNode = NextLevelSection.PathStart;
            NextLevelSection.PathStart.DownNode = lastLevelSection.PathEnd;
            lastLevelSection = NextLevelSection;
            previousLevelSectionId = randomPick;
        }

        //On the last one, select based on ExitLocation of last Section, and EnterLocation of End Section.
        randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
        tempsafety = 0;
        // The last random section must also exit where the end section enters, so the chain can
        // close onto EndLevelSection.
        while (LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation || LevelSections[randomPick].ExitLocation != EndLevelSection.EnterLocation) {
            randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
            tempsafety++;
        }
        tempTrans = lastLevelSection.transform;
        NextLevelSection = Instantiate(LevelSections[randomPick], tempTrans.position + new Vector3(0, 0, lastLevelSection.OffsetDistance), tempTrans.rotation);
        lastLevelSection.PathEnd.UpNode = NextLevelSection.PathStart;
        NextLevelSection.PathStart.DownNode = lastLevelSection.PathEnd;
        NextLevelSection.gameObject.SetActive(true);
        lastLevelSection = NextLevelSection;

        //Clean up unused level sections
        for (int i = 0; i < LevelSections.Count; i++) {
            // Only the templates are disabled here, after every copy has been made; the instances
            // stay active.
            LevelSections[i].gameObject.SetActive(false);
        }

        // The scene's own end section is moved after the last instance instead of being
        // instantiated, and linked the same way.
        EndLevelSection.transform.position = lastLevelSection.transform.position+new Vector3(0,0,lastLevelSection.OffsetDistance);
        EndLevelSection.PathStart.DownNode = lastLevelSection.PathEnd;
        lastLevelSection.PathEnd.UpNode = EndLevelSection.PathStart;
    }

    /// <summary>
    /// Survival setup: builds a pool of three copies of every template under one parent at (500, 0,
    /// 500), then chains two pooled sections after the start. Later sections come from
    /// SpawnAnotherSection.
    /// </summary>
    public void SetupRandomLevel() { 
        int randomPick = 0;
        Transform tempTrans;
        LevelSection NextLevelSection = null;
        int tempsafety = 0;

        //Create Level Pool List
        GameObject TempLevelPool = new GameObject();
        TempLevelPool.name = "RandomLevelPool";
        TempLevelPool.transform.localPosition = new Vector3(500, 0, 500);
        GameObject TempLvl = null;
        for(int instC = 0; instC < LevelSections.Count; instC++) {
            for (int sec = 0; sec < 3; sec++) {
                TempLvl = Instantiate(LevelSections[instC].gameObject, TempLevelPool.transform.position, Quaternion.identity, TempLevelPool.transform);
                // The name encodes template index and copy number, e.g. LevelSection_2-1, and the
                // pool searches below match exactly this string.
                TempLvl.name = "LevelSection_" + instC.ToString() + "-" + sec.ToString();
                LevelSectionObjectPool.Add(TempLvl);
                TempLvl.SetActive(true);
            }
        }

        randomPick = 0;
        NextLevelSection = null;
        tempsafety = 0;

        StartLevelSection.transform.position = Vector3.zero;
        lastLevelSection = StartLevelSection;

        for (int i = 0; i < 2; i++) {
            randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
            tempsafety = 0;
            //Make sure the opposite direction of the last path does not get generated, or the same path twice in a row.
            while (LevelSections[randomPick] != lastLevelSection && LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation) {
                randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                tempsafety++;
            }

            //If its a looped path, make sure its not the opposite direction.
            if(LevelSections[randomPick].EnterLocation == lastLevelSection.EnterLocation && LevelSections[randomPick].ExitLocation == lastLevelSection.ExitLocation) {
                while (LevelSections[randomPick].EnterLocation == lastLevelSection.EnterLocation && LevelSections[randomPick].ExitLocation == lastLevelSection.ExitLocation) {
                    randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                    // After each repick, keeps drawing until the entrance matches the tail's exit;
                    // the outer test then rejects any pick with the tail's exact entry and exit.
                    while (LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation) {
                        randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                    }
                }
            }

            tempTrans = lastLevelSection.transform;

            bool isFound = false;
            // Each pool entry is compared with all three copy names of the chosen template, and
            // isFound keeps the first unused copy met.
            for (int rps = 0; rps < LevelSectionObjectPool.Count; rps++) {
                for (int sa = 0; sa < 3; sa++) {
                    if (!isFound) {
                        if (LevelSectionObjectPool[rps].name == "LevelSection_" + randomPick.ToString() + "-" + sa.ToString()) {
                            if (!LevelSectionObjectPool[rps].GetComponent<LevelSection>().isBeingUsed) {                                
                                NextLevelSection = LevelSectionObjectPool[rps].GetComponent<LevelSection>();
                                isFound = true;
                                
                            }
                        }
                    }
                }
            }

            // Pooled copies are moved into place and flagged isBeingUsed, so later searches skip
            // them.
            NextLevelSection.transform.position = tempTrans.position+new Vector3(0, 0, lastLevelSection.OffsetDistance);
            NextLevelSection.isBeingUsed = true;
            lastLevelSection.PathEnd.UpNode = NextLevelSection.PathStart;
            NextLevelSection.PathStart.DownNode = lastLevelSection.PathEnd;
            lastLevelSection = NextLevelSection;
        }
    }

    /// <summary>
    /// Appends one pooled section to the survival chain, using the same selection rules as
    /// SetupRandomLevel, then paints its walls in the world colour. It depends on the pool that
    /// SetupRandomLevel built.
    /// </summary>
    public void SpawnAnotherSection() {
        int randomPick = 0;
        Transform tempTrans;
        LevelSection NextLevelSection = null;
        LevelSection OldLevelSection = null;

        randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
        while (LevelSections[randomPick] != lastLevelSection && LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation) {
            randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
        }

        //If its a looped path, make sure its not the opposite direction.
        if (LevelSections[randomPick].EnterLocation == lastLevelSection.EnterLocation && LevelSections[randomPick].ExitLocation == lastLevelSection.ExitLocation) {
            while (LevelSections[randomPick].EnterLocation == lastLevelSection.EnterLocation && LevelSections[randomPick].ExitLocation == lastLevelSection.ExitLocation) {
                randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                while (LevelSections[randomPick].EnterLocation != lastLevelSection.ExitLocation) {
                    randomPick = Mathf.RoundToInt(Random.Range(0, LevelSections.Count - 0.5f));
                }
            }
        }

        tempTrans = lastLevelSection.transform;

        bool isFound = false;
        for (int rps = 0; rps < LevelSectionObjectPool.Count; rps++) {
            for (int sa = 0; sa < 3; sa++) {
                if (!isFound) {
                    if (LevelSectionObjectPool[rps].name == "LevelSection_" + randomPick.ToString() + "-" + sa.ToString()) {                        
                        // Copy 0 of the chosen template is kept as a fallback. When all three
                        // copies are in use, that copy is moved to the new position.
                        if(sa == 0) {
                            OldLevelSection = LevelSectionObjectPool[rps].GetComponent<LevelSection>();
                        }
                        if (!LevelSectionObjectPool[rps].GetComponent<LevelSection>().isBeingUsed) {
                            NextLevelSection = LevelSectionObjectPool[rps].GetComponent<LevelSection>();
                            isFound = true;
                        }
                    }
                }
            }
        }

        if (!isFound) {            
            Debug.LogError("new section has not been selected");
            NextLevelSection = OldLevelSection;
        }

        NextLevelSection.transform.position = tempTrans.position + new Vector3(0, 0, lastLevelSection.OffsetDistance);
        NextLevelSection.isBeingUsed = true;
        lastLevelSection.PathEnd.UpNode = NextLevelSection.PathStart;
        NextLevelSection.PathStart.DownNode = lastLevelSection.PathEnd;

        //Set Wall Color
        WallController[] tempWalls = NextLevelSection.GetComponentsInChildren<WallController>();
        // WorldColors is indexed by world id minus one and yields a colour id, which then indexes
        // AllColorMaterials.
        int worldColorId = GameManager.Inst.WorldColors[(int)LevelWorldId - 1];
        for (int w = 0; w < tempWalls.Length; w++) {
            tempWalls[w].WallHighlight(AllColorMaterials[worldColorId], worldColorId, false);
        }

        lastLevelSection = NextLevelSection;
    }

    public void UpgradeAurasToRainbow() {
        // FindObjectsOfType returns only active objects, so auras on inactive objects keep their
        // colour.
        PaintballController[] tempAuras = FindObjectsOfType<PaintballController>();
        for (int sa = 0; sa < tempAuras.Length; sa++) {
            // Every aura here takes the rainbow colour; ColorCheck then applies it.
            tempAuras[sa].ObjectColor = (int)LevelColors.Rainbow;
            tempAuras[sa].ColorCheck(this);
        }
    }

    /// <summary>
    /// Marks the level as entered without lowering saved progress. A saved state above 1 and stars
    /// above 0 are written back; otherwise state 1 and 0 stars are written, with the last two
    /// values zeroed. It then sets 3 hit points and Playing and starts the timer.
    /// </summary>
    public void EnterMaze() {
        int tempState = 1;
        int tempStars = 0;
        if (LevelId > 0) {
            if (SaveManager.GetLevelState((int)LevelWorldId, LevelId) > 1) {
                tempState = SaveManager.GetLevelState((int)LevelWorldId, LevelId);
            }
            if (SaveManager.GetLevelStars((int)LevelWorldId, LevelId) > 0) {
                tempStars = SaveManager.GetLevelStars((int)LevelWorldId, LevelId);
            }
            SaveManager.SetWorldData((int)LevelWorldId, LevelId, tempState, tempStars, 0, 0);
        }
        PlayerManager.Inst.PlayerHitPoints = 3;
        LevelState = LevelStates.Playing;
        StartTimer();
        MasterAudio.PlaySoundAndForget("Player_LevelEnter");
    }

    public void ExitMaze() {
        // The End state also makes TimerGo stop, so LevelTimer holds the final time saved below.
        LevelState = LevelStates.End;
        HudManager.Inst.GUIHud.PauseButtonHide(true, 0);
        MasterAudio.PlaySoundAndForget("Player_LevelExit");
        PlayerManager.Inst.PlayerMovement = false;
        PlayerManager.Inst.currentColorId = -1;
        if(LevelId > 0) {
            // Writes state 2 with stars, discovery percentage and time; a 100% discovery also
            // records its own time.
            SaveManager.SetWorldData((int)LevelWorldId, LevelId, 2, StarsCollected, DiscoverAmount, LevelTimer);
            if (DiscoverAmount >= 100) {
                SaveManager.SetTime100Time((int)LevelWorldId, LevelId, LevelTimer);
                AnalyticsEvent.Custom(
                    "Level_100%",
                    new Dictionary<string, object>{
                    { "levelname", GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " " + LevelId.ToString()},
                    { "leveltime", LevelTimer }
                });
            }
            SaveManager.PlayerTimeSaved += LevelTimer;
            // Unlocks the next level in this world, or level 1 of the next world after the last
            // one. PlayerLevelSaved packs them as world*10+level, e.g. finishing world 2 level 4
            // stores 25, while a last level leads to 31.
            if (LevelId + 1 <= GameManager.Inst.WorldCounts[(int)LevelWorldId - 1]) {
                SaveManager.SetWorldData((int)LevelWorldId, LevelId + 1, 1, 0 ,0 ,0);
                SaveManager.PlayerLevelSaved = (int)LevelWorldId * 10 + (LevelId+1);
            } else {
                SaveManager.SetWorldData((int)LevelWorldId + 1, 1, 1, 0 ,0 ,0);
                SaveManager.PlayerLevelSaved = ((int)LevelWorldId + 1) * 10 + 1;
            }
        }

        //Level Info for analytics
        AnalyticsEvent.LevelComplete(GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " " + LevelId.ToString());
        AnalyticsEvent.Custom(
            "LevelCompleted", 
            new Dictionary<string, object>{
                { "LevelName", GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " " + LevelId.ToString()},
                { "DiscoveryAmount", DiscoverAmount },
                { "LevelTime", LevelTimer },
                { "LevelDeaths", LevelDeaths },
                { "LevelAuras", LevelAuras },
                { "EnemyDeaths", EnemyDeaths }
        });

        if(LevelCinematics != null) {
            LevelCinematics.PlayCinematic("Level_Exit");
        } else {
            Debug.LogWarning("There is no cinematic manager for this level.");
        }
        // ShowEndLevel gets the zero-based world index.
        HudManager.Inst.GUIEndLevel.ShowEndLevel((int)LevelWorldId - 1, LevelId);
    }

    public void ExitSurvival() {
        LevelState = LevelStates.End;
        PlayerManager.Inst.PlayerMovement = false;
        PlayerManager.Inst.currentColorId = -1;
        // The distance is the player's z plus 6, rounded, e.g. z 93.4 gives 99. It is saved per
        // world, reported, and passed to the death sequence.
        int endDistance = Mathf.RoundToInt(PlayerManager.Inst.transform.position.z + 6);
        SaveManager.SetSurvivalDistance((int)LevelWorldId, endDistance);
        AnalyticsEvent.LevelComplete(GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " Survival");
        AnalyticsEvent.Custom(
            "LevelSurvival",
            new Dictionary<string, object>{
                { "LevelName", GameManager.Inst.AllWorldData[(int)LevelWorldId - 1].WorldName + " Survival"},
                { "PelletsCollected", DiscoverCount },
                { "LevelTime", LevelTimer },
                { "LevelDeaths", LevelDeaths },
                { "LevelDistance", endDistance}
        });
        LoadingManager.Inst.LoadDeathSequence(endDistance);
    }

    public void RestartLevel() {
        // A restart runs the same death sequence with distance 0.
        LoadingManager.Inst.LoadDeathSequence(0);
    }



}
