/*
 * Controls the single player avatar in a path-based maze. LateUpdate reads keyboard, axis and
 * touch input and passes each direction to PathManager. The avatar's looks follow two aura states:
 * a temporary colour set through currentColorId, and a permanent colour set through SetPermAura
 * and stored in GameManager.PlayerPermAura. Death, wall impacts and fling landings all end in
 * coroutines that move the player back onto a path node and then call PlayerReset. The flags
 * isMoving, PlayerMovement, playerIsDead and playerIsStuck decide when input is accepted. The
 * playerShape instance that every visual method uses can be swapped at runtime by SetPlayerShape.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Depends on the PathManager, LevelManager, GameManager and HudManager singletons. Most methods
/// reach them through Inst without null checks, so those managers must exist in the scene before
/// play starts.
/// </summary>
public class PlayerManager : MonoBehaviour
{
	/// <summary>
	/// Touch direction stored by PlayerTouchControls and used by LateUpdate: Xnegative maps to
	/// Left, X to Right, Znegative to Down, Z to Up, and Tap works like the Jump button.
	/// </summary>
	public enum PlayerTouchDir
	{
		None,
		Tap,
		Xnegative,
		X,
		Znegative,
		Z
	}

    /// <summary>
    /// Start casts the saved int SaveManager.PlayerShapeSaved to this enum, so the member order
    /// fixes what a saved number means. SetPlayerShape also builds a resource path from the member
    /// name.
    /// </summary>
    public enum PlayerShapes
    { 
        Cube,
        Wire,
        Sphere,
        Pyramid,
        Plus,
        Star,
        Hourglass,
        Donut,
        Egg,
        Hexagon,
        Sharp
    }

    #region variables

    /// <summary>
    /// Volume the AudioSource had when Start ran; setIdleVolume scales from this value.
    /// </summary>
    float startIdleVolume = 1.0f;

    /// <summary>
    /// Set by the first instance to run Awake; any later instance destroys its own GameObject.
    /// </summary>
    private static PlayerManager _instance;
    private Animator _anim;
    private AudioSource idleAudio;

    /// <summary>
    /// Copied into PlayerMoveSpeed in Start and again in PlayerReset, so it is the speed the player
    /// returns to after a slowdown.
    /// </summary>
    [FoldoutGroup("PlayerSettings")]
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public float MoveSpeed = 1.0f;
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public float SlowSpeed = 2.0f;
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public float FlingSpeed = 10f;
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public float TeleportResetDelay = 1.0f;
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public float TeleportCamDamp = 5.0f;
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public Vector3 CollisionBounceSpeed = new Vector3(3f, 1.7f, 3f);

    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public float PlayerLife = 3.0f;
    /// <summary>
    /// Trail and light colour used while no temporary aura is active.
    /// </summary>
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    [FoldoutGroup("PlayerSettings/Tabs/PlayerBase/ColorChanging")]
    public Color PlayerTrailColor = Color.white;

    /// <summary>
    /// The live speed value, switched between MoveSpeed and SlowSpeed.
    /// </summary>
    [HideInInspector]
    public float PlayerMoveSpeed = 1.0f;
    /// <summary>
    /// Lowered by one on each death. Survival ends at 0 or below. Other level types restart only
    /// when the value drops below 0, so starting at 3 the fourth death restarts the level.
    /// </summary>
    [HideInInspector]
    public int PlayerHitPoints = 3;

    /// <summary>
    /// Backing field for PlayerMovement; LateUpdate reads no input while it is false.
    /// </summary>
    private bool _playerMovement;
    /// <summary>
    /// Temporary aura id saved by PlayerDie so the respawn coroutine can restore it; -1 means there
    /// is nothing to restore.
    /// </summary>
    private int _playerDiedColor = -1;
    [HideInInspector]
    public bool PlayerUiHold;
    [HideInInspector]
    public bool PlayerCollided;
    [HideInInspector]
    public bool PlayerFlingMode;
    public bool PlayerHasPermAura;

    private bool _isMoving;
    /// <summary>
    /// -1 means no temporary aura; any other value indexes LevelManager.Inst.LevelFXColors.
    /// </summary>
    private int _currentColorId = -1;
    [HideInInspector]
    public Vector2 PlayerDirValue = new Vector2(0f, 0f);
    private PlayerTouchDir PlayerDir;
    /// <summary>
    /// Camera damping saved by TeleportPlayer; teleportReset puts it back.
    /// </summary>
    private float oldDamping;

    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    public CameraController PlayerCamera;
    /// <summary>
    /// The shape instance currently shown. Every aura, colour and death effect acts on this object,
    /// and SetPlayerShape replaces it. It is a different member from the PlayerShape enum field.
    /// </summary>
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public PlayerShape playerShape;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public TrailRenderer TrailRender;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public TMP_Text DiscoverText;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public GameObject PauseBase;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    public Image PauseRing;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    [FoldoutGroup("PlayerSettings/Tabs/PlayerBase/AuraActive")]
    public Color[] PlayerBaseColors;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    [FoldoutGroup("PlayerSettings/Tabs/PlayerBase/AuraActive")]
    public TMP_Text TimerText;
    [TabGroup("PlayerSettings/Tabs", "PlayerBase")]
    [FoldoutGroup("PlayerSettings/Tabs/PlayerBase/ColorChanging")]
    public Light PlayerLight;

    [TabGroup("PlayerSettings/Tabs", "PlayerActions")]
    public ParticleSystem Player100FX;
    [TabGroup("PlayerSettings/Tabs", "PlayerActions")]
    public ParticleSystem PlayerHitFX;
    /// <summary>
    /// All of these play while a temporary aura is active and stop when it ends.
    /// </summary>
    [TabGroup("PlayerSettings/Tabs", "PlayerActions")]
    public ParticleSystem[] PlayerColorFX;
    /// <summary>
    /// Glow tinted with the aura colour at half alpha. It is scaled to 3 for a temporary aura and
    /// to 2 when only a permanent aura is shown.
    /// </summary>
    [TabGroup("PlayerSettings/Tabs", "PlayerActions")]
    public MeshRenderer PlayerColorGlow;
    [TabGroup("PlayerSettings/Tabs", "PlayerActions")]
    public ParticleSystem[] PlayerDieFX;

    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public PlayerShapes PlayerShape;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public bool PlayerSpin;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public GameObject ObjectToSpin;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public bool PlayerColor;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public Material AddColorMaterial;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public MeshRenderer[] AddColorMeshes;
    [TabGroup("PlayerSettings/Tabs", "PlayerUpgrades")]
    public int PlayerAuraLevel;


    [HideInInspector]
    public bool playerIsFlinging;
    [HideInInspector]
    public bool playerIsDead;
    [HideInInspector]
    public bool playerIsHunted;
    [HideInInspector]
    public bool playerIsStuck;
    [HideInInspector]
    public Rigidbody playerRigidBody;

    /// <summary>
    /// Taken once in Start from the first shape's base mesh. SetPlayerColor puts it back when the
    /// extra colour is turned off.
    /// </summary>
    private Material BasePlayerMaterial;

    public static PlayerManager Inst
    {
        get { return _instance; }
    }

    /// <summary>
    /// A negative value restores the starting volume; any other value scales it. With a start
    /// volume of 0.8, a value of 0.5 gives 0.4 and -1 gives 0.8. The AudioSource is fetched in
    /// Start, so this only works after Start has run.
    /// </summary>
    public float setIdleVolume
    {
        get { return idleAudio.volume; }
        set { idleAudio.volume = value < 0 ? startIdleVolume : startIdleVolume * value; }
    }

    public bool PlayerMovement
    {
        get { return _playerMovement; }
        set { _playerMovement = value; }
    }

    #endregion variables

    #region Editor Functions

    /// <summary>
    /// Inspector shortcut that moves both the player and the camera, height included, onto the
    /// object tagged EnterMaze. It does nothing if no such object is found.
    /// </summary>
    [PropertyOrder(-2)]
    [FoldoutGroup("MovePlayer")]
    [HorizontalGroup("MovePlayer/One")]
    [Button("To Enter", ButtonSizes.Small)]
    public void PlayerToEnter()
    {
        GameObject pathObj = GameObject.FindGameObjectWithTag("EnterMaze");
        if (pathObj != null)
        {
            transform.position = pathObj.transform.position;
            PlayerCamera.transform.position = pathObj.transform.position;
        }
    }

    /// <summary>
    /// Same as PlayerToEnter, using the StartMaze tag.
    /// </summary>
    [HorizontalGroup("MovePlayer/One")]
    [Button("To Start", ButtonSizes.Small)]
    public void PlayerToStart()
    {
        GameObject pathObj = GameObject.FindGameObjectWithTag("StartMaze");
        if (pathObj != null)
        {
            transform.position = pathObj.transform.position;
            PlayerCamera.transform.position = pathObj.transform.position;
        }
    }

    /// <summary>
    /// Same as PlayerToEnter, using the EndMaze tag.
    /// </summary>
    [HorizontalGroup("MovePlayer/One")]
    [Button("To End", ButtonSizes.Small)]
    public void PlayerToEnd()
    {
        GameObject pathObj = GameObject.FindGameObjectWithTag("EndMaze");
        if (pathObj != null)
        {
            transform.position = pathObj.transform.position;
            PlayerCamera.transform.position = pathObj.transform.position;
        }
    }

    /// <summary>
    /// Same as PlayerToEnter, using the ExitMaze tag.
    /// </summary>
    [HorizontalGroup("MovePlayer/One")]
    [Button("To Exit", ButtonSizes.Small)]
    public void PlayerToExit()
    {
        GameObject pathObj = GameObject.FindGameObjectWithTag("ExitMaze");
        if (pathObj != null)
        {
            transform.position = pathObj.transform.position;
            PlayerCamera.transform.position = pathObj.transform.position;
        }
    }

    /// <summary>
    /// The colour buttons act only in play mode. They go through the currentColorId setter, so
    /// every aura visual updates just as it would for a paintball pickup.
    /// </summary>
    [PropertyOrder(-1)]
    [FoldoutGroup("PlayerColorAura")]
    [HorizontalGroup("PlayerColorAura/Buttons1")]
    [Button("Red", ButtonSizes.Small)]
    void SetRed()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Red;
        }
    }


    [HorizontalGroup("PlayerColorAura/Buttons1")]
    [Button("Orange", ButtonSizes.Small)]
    void SetOrange()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Orange;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons1")]
    [Button("Yellow", ButtonSizes.Small)]
    void SetYellow()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Yellow;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons1")]
    [Button("Green", ButtonSizes.Small)]
    void SetGreen()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Green;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons1")]
    [Button("Cyan", ButtonSizes.Small)]
    void SetCyan()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Cyan;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons2")]
    [Button("Blue", ButtonSizes.Small)]
    void SetBlue()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Blue;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons2")]
    [Button("Purple", ButtonSizes.Small)]
    void SetPurple()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Purple;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons2")]
    [Button("Pink", ButtonSizes.Small)]
    void SetPink()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Pink;
        }
    }

    [HorizontalGroup("PlayerColorAura/Buttons2")]
    [Button("Rainbow", ButtonSizes.Small)]
    void SetRainbow()
    {
        if (Application.isPlaying)
        {
            currentColorId = (int)LevelManager.LevelColors.Rainbow;
        }
    }

    /// <summary>
    /// Sets -1 through the setter, which clears the temporary aura and leaves any permanent aura in
    /// place.
    /// </summary>
    [HorizontalGroup("PlayerColorAura/Buttons2")]
    [Button("None", ButtonSizes.Small)]
    void SetNone()
    {
        if (Application.isPlaying)
        {
            currentColorId = -1;
        }
    }
    #endregion Editor Functions

    #region gets $ sets

    /// <summary>
    /// Copies only the player's x and z, so the camera keeps its own height.
    /// </summary>
    [TabGroup("PlayerSettings/Tabs", "MoveSettings")]
    [Button(ButtonSizes.Medium)]
    public void MoveCameraToMatchPlayer()
    {
        PlayerCamera.transform.position = new Vector3(transform.position.x, PlayerCamera.transform.position.y, transform.position.z);
    }

    /// <summary>
    /// The setter also shows the aura timer text only while the player is idle and the HUD timer is
    /// not paused. That part is skipped when no HudManager exists.
    /// </summary>
    public bool isMoving
    {
        get { return _isMoving; }
        set { _isMoving = value;
            if (HudManager.Inst != null) TimerText.GetComponent<MeshRenderer>().enabled = !HudManager.Inst.GUIHud.timerIsPaused && !value; }
    }

    /// <summary>
    /// The setter applies all temporary-aura visuals before storing the value. Values of 0 or more
    /// must be valid indexes into LevelFXColors; any negative value counts as no aura.
    /// </summary>
    public int currentColorId
    {
        get
        {
            return _currentColorId;
        }

        set
        {
            if (value < 0)
            {
                TimerText.gameObject.SetActive(false);
                PlayerColorGlow.gameObject.SetActive(false);
                foreach (ParticleSystem ps in PlayerColorFX)
                {
                    ps.Stop();
                }
                // MainModule is a struct, but its property setters write through to the particle
                // system, so changing the local copy changes the trail.
                ParticleSystem.MainModule MPS = playerShape.PlayerTrailFX.main;
                MPS.startColor = PlayerTrailColor;
                PlayerLight.color = PlayerTrailColor;
                if (!PlayerHasPermAura)
                {
                    for (int i = 0; i < playerShape.PlayerColorMeshes.Length; i++)
                    {
                        playerShape.PlayerColorMeshes[i].gameObject.SetActive(false);
                    }
                    playerShape.PlayerGlowFX.gameObject.SetActive(true);
                    playerShape.PlayerGlowFX.Play();
                    playerShape.PlayerBaseMesh.material.SetColor("_Color", PlayerBaseColors[0]);
                }
                else
                {
                    // A permanent aura keeps the trail in its colour even when no temporary aura
                    // is active, while the light still takes PlayerTrailColor.
                    MPS.startColor = LevelManager.Inst.LevelFXColors[GameManager.Inst.PlayerPermAura];
                }
            }
            else
            {
                TimerText.gameObject.SetActive(true);
                PlayerColorGlow.gameObject.SetActive(true);
                // Scale 3 marks a temporary aura; SetPermAura uses 2 when only the permanent aura
                // is shown.
                PlayerColorGlow.transform.localScale = new Vector3(3, 3, 3);
                foreach (ParticleSystem ps in PlayerColorFX)
                {
                    ps.Play();
                }
                ParticleSystem.MainModule MPS = playerShape.PlayerTrailFX.main;
                MPS.startColor = LevelManager.Inst.LevelFXColors[value];
                // The glow tint is the aura colour with alpha 0.5, so the glow shows through.
                Color psColor = MPS.startColor.color;
                psColor.a = 0.5f;
                PlayerColorGlow.material.SetColor("_TintColor", psColor);
                PlayerLight.color = LevelManager.Inst.LevelFXColors[value];
                if (!PlayerHasPermAura)
                {
                    playerShape.PlayerBaseMesh.material.SetColor("_Color", PlayerBaseColors[1]);
                }
                else
                {
                    // When a permanent aura exists it wins on the trail, while the light and the
                    // timer text still take the temporary colour.
                    MPS.startColor = LevelManager.Inst.LevelFXColors[GameManager.Inst.PlayerPermAura];
                }

                TimerText.color = LevelManager.Inst.LevelFXColors[value];
            }

            _currentColorId = value;
        }
    }

    #endregion gets $ sets

    #region Awake / Start / Update

    // Use this for initialization
    void Awake ()
    {
        // The first instance is kept; any later one removes its own GameObject before it can
        // replace _instance.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }

	void Start ()
    {
        _anim = gameObject.GetComponent<Animator>();
        idleAudio = gameObject.GetComponent<AudioSource>();
        // Stored before anything changes the volume, so setIdleVolume always scales from the
        // volume set on the AudioSource.
        startIdleVolume = idleAudio.volume;
        PlayerMoveSpeed = MoveSpeed;
		playerRigidBody = gameObject.GetComponent<Rigidbody>();
        // Forces the no-aura visuals on the starting shape. This runs before BasePlayerMaterial is
        // captured, so the captured material already has base colour index 0.
        currentColorId = -1;
        playerShape.PlayerTrailFX.gameObject.SetActive(true);
        playerShape.PlayerTrailFX.Play();
        BasePlayerMaterial = playerShape.PlayerBaseMesh.material;

        if (PlayerCamera == null)
        {
            // Fallback when no camera was assigned: the CameraController on the object tagged
            // MainCamera.
            PlayerCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraController>();
            if (PlayerCamera == null)
            {
                Debug.LogWarning("There is no Player Camera assigned under PlayerManager.");
            }
        }

        // Restores the saved spin and colour choices onto the shape already in the scene.
        SetPlayerSpin(SaveManager.PlayerSpinOnSaved);
        SetPlayerColor(SaveManager.PlayerColorOnSaved);

        // Loads a new shape only when the saved shape differs from the current instance's, so the
        // shape placed in the scene is reused when they match.
        if (SaveManager.PlayerShapeSaved != (int)playerShape.Shape)
        {
            SetPlayerShape((PlayerShapes)SaveManager.PlayerShapeSaved);
        }

        if (GameManager.Inst != null)
        {
            
            // Any colour id from 0 up is a permanent aura; -1 means none.
            if (GameManager.Inst.PlayerPermAura >= 0)
            {
                PlayerHasPermAura = true;
                SetPermAura(GameManager.Inst.PlayerPermAura);
            }
        }
        else
        {
            Debug.LogWarning("No GameManager exists in the scene...");
        }

        // Survival takes its hit points from the save and forces the permanent aura off. This runs
        // after the GameManager block, so it overrides any aura just applied.
        if (LevelManager.Inst.LevelType == LevelManager.LevelTypes.Survival)
        {
            PlayerHitPoints = SaveManager.PlayerHitPoints;

            // Player doen't get perma-aura in survival Mode
            GameManager.Inst.PlayerPermAura = -1;
            PlayerHasPermAura = false;
            SetPermAura(GameManager.Inst.PlayerPermAura);
        }
    }

    void LateUpdate()
    {
        // Input is read only when the player is idle, movement is allowed, the map screen is not
        // shown and the player is not stuck; on the map screen Return alone recentres it.
        // Several directions can fire in the same frame.
        if (!PlayerUiHold && PlayerMovement && !isMoving && LevelManager.Inst.LevelState != LevelManager.LevelStates.Map && !playerIsStuck)
        {
            // Each axis counts only past ±0.5, so -0.7 on Horizontal moves left and -0.3 does
            // nothing. isMoving is set before the move, so later frames skip input until
            // setPlayerControls or PlayerReset clears it.
            if (Input.GetKey(KeyCode.LeftArrow)|| Input.GetAxis("Horizontal") < -0.5f || PlayerDir == PlayerTouchDir.Xnegative || Input.GetAxis("DpadHorizontal") < -0.5f)
            {
                isMoving = true;
                PathManager.Inst.MovePlayer(PathManager.PathDirections.Left);
            }

            if (Input.GetKey(KeyCode.RightArrow) || Input.GetAxis("Horizontal") > 0.5f || PlayerDir == PlayerTouchDir.X || Input.GetAxis("DpadHorizontal") > 0.5f)
            {
                isMoving = true;
                PathManager.Inst.MovePlayer(PathManager.PathDirections.Right);
            }

            if (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("Vertical") < -0.5f || PlayerDir == PlayerTouchDir.Znegative || Input.GetAxis("DpadVertical") < -0.5f)
            {
                isMoving = true;
                PathManager.Inst.MovePlayer(PathManager.PathDirections.Down);
            }

            if (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("Vertical") > 0.5f || PlayerDir == PlayerTouchDir.Z || Input.GetAxis("DpadVertical") > 0.5f)
            {
                isMoving = true;
                PathManager.Inst.MovePlayer(PathManager.PathDirections.Up);
            }

            // Uses the FlingPower of the fling node on the current path node; outside fling mode
            // it shows the discover readout.
            if (Input.GetButton("Jump") || PlayerDir == PlayerTouchDir.Tap)
            {
                if (PlayerFlingMode)
                {
                    FlingPlayer(PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().FlingPower);
                }
                else
                {
                    UpdatePellets();
                }
            }

            // Shell levels quit the application; every other level type opens pause.
            if(Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Submit"))
            {
                if(LevelManager.Inst.LevelType == LevelManager.LevelTypes.Shell)
                {
                    Application.Quit();
                }
                else
                {
                    HudManager.Inst.GUIHud.PauseButtonGo();
                }
            }

            // The touch direction is used up only while input is accepted. A touch that arrives
            // during a move stays stored and fires as soon as input opens again.
            PlayerDir = PlayerTouchDir.None;
        }

        if (Input.GetKeyDown(KeyCode.Return) && LevelManager.Inst.LevelState == LevelManager.LevelStates.Map)
        {
            HudManager.Inst.GUIPause.ResetMapScreen();
        }
    }

    /// <summary>
    /// A dead player cannot queue a touch direction; the stored one is cleared instead.
    /// </summary>
    public void PlayerTouchControls(PlayerTouchDir dir)
    {
        if (playerIsDead == false)
        {
            PlayerDir = dir;
        }
        else
        {
            PlayerDir = PlayerTouchDir.None;
        }
    }

    /// <summary>
    /// Entry point with no parameters that has the same effect as PlayerTouchControls(Tap).
    /// </summary>
    public void PlayerTouchTap()
    {
        PlayerTouchControls(PlayerTouchDir.Tap);
    }

    /// <summary>
    /// Last step of every respawn, impact recovery and fling landing. It turns input back on and
    /// restores speed, camera follow and visuals. Aura state is left as it is.
    /// </summary>
    public void PlayerReset()
    {
        playerIsDead = false;
        playerIsHunted = false;
		playerIsStuck = false;
        isMoving = false;
        PlayerMovement = true;
        PlayerCollided = false;
        PlayerDir = PlayerTouchDir.None;
        
        PlayerMoveSpeed = MoveSpeed;
        PlayerCamera.IsFollowing = true;
        playerShape.PlayerMesh.SetActive(true);
        playerShape.PlayerGlowFX.Play();
        playerShape.PlayerTrailFX.Play();
        TrailRender.enabled = true;
        
        // Clears any yaw left over from a fling or a bounce.
        transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Without an instance, it loads the prefab named from the enum, such as Star giving
    /// "PlayerShapes/PlayerStar", and hides the old shape without destroying it. The new shape is
    /// placed under ObjectToSpin with its local transform reset, then the saved spin and colour are
    /// applied to it again.
    /// </summary>
    public void SetPlayerShape(PlayerShapes shapeSent, GameObject shapeToChangeInto = null)
    {
        if (PlayerShape != shapeSent)
        {
            PlayerShape = shapeSent;
        }

        GameObject go;
        if (shapeToChangeInto == null)
        {
            go = Instantiate(Resources.Load("PlayerShapes/Player" + shapeSent.ToString())) as GameObject;
            playerShape.gameObject.SetActive(false);
        }
        else
        {
            go = shapeToChangeInto;
        }
        
        go.transform.parent = ObjectToSpin.transform;
        go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
        // From here on, every visual method acts on the new shape.
        playerShape = go.GetComponent<PlayerShape>();
        playerShape.gameObject.SetActive(true);
        SetPlayerSpin(SaveManager.PlayerSpinOnSaved);
        SetPlayerColor(SaveManager.PlayerColorOnSaved);
    }

    /// <summary>
    /// Resets rotation whether spin is turned on or off, so stopping the spin leaves the shape
    /// upright.
    /// </summary>
    public void SetPlayerSpin(bool doSpin = false)
    {
        PlayerSpin = doSpin;
        ObjectToSpin.GetComponent<ObjectSpin>().enabled = doSpin;
        ObjectToSpin.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Swaps materials only on the current shape's AddColorMeshes, so it must be called again after
    /// a shape change.
    /// </summary>
    public void SetPlayerColor(bool doAddColor = false)
    {
        PlayerColor = doAddColor;
        foreach (MeshRenderer AddedColorMesh in playerShape.AddColorMeshes)
        {
            AddedColorMesh.material = doAddColor ? AddColorMaterial : BasePlayerMaterial;
        }
    }

    /// <summary>
    /// Runs after both impacts and deaths. It waits 0.3 s, then eases x and z toward the current
    /// path node over about 0.3 s, one step per physics step. On death it waits another 0.7 s,
    /// moves the player to a respawn node, restores auras and falling tiles, and finally calls
    /// PlayerReset.
    /// </summary>
    IEnumerator setPlayerControls()
    {
        float waitToMove = 0.3f;
        yield return new WaitForSeconds(waitToMove);
        Vector3 playerPos = transform.position;
        float t = 0.0f;
        float blendTime = 0.3f;
        // The player's y is never changed here, and the loop stops early if the player dies during
        // the blend.
        while (t < 1 && playerIsDead == false)
        {
            // SmoothStep starts each step from the already-moved position, so the easing builds on
            // itself. At 0.02 s per step, t rises by about 0.067, which gives roughly 15 steps.
            playerPos.x = Mathf.SmoothStep(playerPos.x, PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].transform.position.x, t);
            playerPos.z = Mathf.SmoothStep(playerPos.z, PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].transform.position.z, t);
            transform.position = playerPos;

            // Increment by the deltatime over the blend time.
            // This will over time reach 1 and therefore the transform will be exactly at the target.
            t += Time.deltaTime / blendTime;
            yield return new WaitForFixedUpdate();
            // isMoving is cleared after the first step, so new input can arrive while the blend is
            // still running.
            isMoving = false;
        }

        if (playerIsDead)
        {
            yield return new WaitForSeconds(0.7f);

            playerPos = transform.position;
            // A normal death returns to the last safe node; a hunter catch returns to the last
            // checkpoint. Unlike the blend, both copy y as well.
            if (playerIsHunted == false)
            {
                playerPos.x = PathManager.Inst.PathList[PathManager.Inst.lastSafeNodeId].transform.position.x;
                playerPos.y = PathManager.Inst.PathList[PathManager.Inst.lastSafeNodeId].transform.position.y;
                playerPos.z = PathManager.Inst.PathList[PathManager.Inst.lastSafeNodeId].transform.position.z;
                PathManager.Inst.currentPathNodeId = PathManager.Inst.lastSafeNodeId;
            }
            else
            {
                playerPos.x = PathManager.Inst.PathList[PathManager.Inst.lastCheckpointId].transform.position.x;
                playerPos.y = PathManager.Inst.PathList[PathManager.Inst.lastCheckpointId].transform.position.y;
                playerPos.z = PathManager.Inst.PathList[PathManager.Inst.lastCheckpointId].transform.position.z;
                PathManager.Inst.currentPathNodeId = PathManager.Inst.lastCheckpointId;
                // The hunter is moved back to its spawn node for that checkpoint section, its
                // collider is turned on again, and it restarts from that node.
                EnemyHunter hunter = FindObjectOfType<EnemyHunter>();
                if (hunter != null)
                {
                    hunter.transform.position = PathManager.Inst.PathList[PathManager.Inst.lastCheckpointId].CheckpointSection.HunterSpawnNode.transform.position;
                    if (hunter.GetComponent<Collider>() != null)
                    {
                        hunter.GetComponent<Collider>().enabled = true;
                    }
                    hunter.StartNode = PathManager.Inst.PathList[PathManager.Inst.lastCheckpointId].CheckpointSection.HunterSpawnNode;
                }
                else
                {
                    Debug.Log("No Enemy Hunter exists in the scene.");
                }
            }
            transform.position = playerPos;
            // While PathManager is recording, the respawn node is added to its list.
            if (PathManager.Inst.isRecording)
            {
                PathManager.Inst.RecordedList.Add(PathManager.Inst.currentPathNodeId);
            }

            // The aura is restored only if the player had one when dying and the aura timer text
            // still shows time left. float.Parse throws if the text is not a number.
            if (_playerDiedColor >= 0 && float.Parse(TimerText.text) > 0f)
            {
                currentColorId = _playerDiedColor;
                _playerDiedColor = -1;
            }

            if(GameManager.Inst != null && GameManager.Inst.PlayerPermAura >= 0)
            {
                SetPermAura(GameManager.Inst.PlayerPermAura);
            }

            // Each falling tile is reset, and the Fall animation flag is cleared only when at
            // least one falling tile exists.
            GroundController[] allFallingTiles = FindObjectsOfType<GroundController>();
            if (allFallingTiles != null && allFallingTiles.Length > 0)
            {
                foreach (GroundController gc in allFallingTiles)
                {
                    if (gc.Type == GroundController.GroundTypes.Falling)
                    {
                        gc.ResetFallingTile(false);
                        _anim.SetBool("Fall", false);
                    }
                }
            }
        }
        // Reached after a death respawn and after a plain impact alike.
        PlayerReset();
        yield return null;
    }

    /// <summary>
    /// Saves the camera damping, then applies either TeleportCamDamp or 100 for an instant jump. It
    /// hides the trail and locks input before moving, and teleportReset later undoes all of this.
    /// </summary>
    public void TeleportPlayer(Transform trans, bool instant = false)
    {
        if (!instant)
        {
            oldDamping = PlayerCamera.MoveDamping;
            PlayerCamera.MoveDamping = TeleportCamDamp;
        }
        else
        {
            oldDamping = PlayerCamera.MoveDamping;
            PlayerCamera.MoveDamping = 100;
        }
        TrailRender.enabled = false;
        PlayerMovement = false;
        transform.position = trans.position;
        // Started by name, so it can be stopped with StopCoroutine("teleportReset").
        StartCoroutine("teleportReset");
    }

    /// <summary>
    /// Turns the trail back on after 0.2 s, then restores damping and movement after
    /// TeleportResetDelay. If the player lands on a FlowThru node, it continues straight on to that
    /// node's NextNode.
    /// </summary>
    IEnumerator teleportReset()
    {
        yield return new WaitForSeconds(0.2f);
        TrailRender.enabled = true;
        yield return new WaitForSeconds(TeleportResetDelay);
        PlayerCamera.MoveDamping = oldDamping;
        PlayerMovement = true;
        if (PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].NodeType == PathController.PathNodeTypes.FlowThru)
        {
            PathManager.Inst.GoToNode(PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].NextNode);
        }

        yield return null;
    }

    /// <summary>
    /// Does nothing while paused. Survival shows distance as z + 6, rounded: z = 37.4 gives "43 M".
    /// Other level types show the discovered percentage.
    /// </summary>
    public void UpdatePellets()
    {
        if (LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause)
        {
            return;
        }
        _anim.SetBool("ShowDiscover", true);
        if (LevelManager.Inst.LevelType == LevelManager.LevelTypes.Survival)
        {
            DiscoverText.text = Mathf.RoundToInt(transform.position.z + 6f).ToString() + " M";
        }
        else
        {
            DiscoverText.text = LevelManager.Inst.DiscoverAmount.ToString() + "%";
        }

        if (LevelManager.Inst.DiscoverAmount >= 100)
        {
            Player100FX.Play();
            MasterAudio.PlaySoundAndForget("100Percent");
            // FindObjectOfType returns one StarController; only an EndStar one reacts.
            StarController sc = FindObjectOfType<StarController>();
            if (sc.Type == StarController.StarTypes.EndStar)
            {
                sc.ShowUltra(true);
            }
        }

        // Restarting the coroutine makes the 1.5 s hide timer count from the latest tap.
        StopCoroutine("showDiscoverWait");
        StartCoroutine("showDiscoverWait");
    }

    IEnumerator showDiscoverWait()
    {
        yield return new WaitForSeconds(1.5f);
        _anim.SetBool("ShowDiscover", false);

        yield return null;
    }

    /// <summary>
    /// Marks the death as a hunter catch before PlayerDie runs, so the respawn goes to the
    /// checkpoint.
    /// </summary>
    public void PlayerHunterDie()
    {
        playerIsHunted = true;
        PathManager.Inst.StartRecording(false);
        PlayerDie();
    }

    /// <summary>
    /// Guarded by playerIsDead, so extra calls during one death are ignored. It hides the player,
    /// stops effects, charges a hit point and then either restarts the level or starts the respawn
    /// coroutine.
    /// </summary>
    public void PlayerDie()
    {
        if (playerIsDead == false)
        {
            playerIsFlinging = false;
            playerIsDead = true;
            SaveManager.PlayerDeathsSaved++;
            PlayerMovement = false;
            // The aura must be saved before it is cleared on the next line, or setPlayerControls
            // would have nothing to restore.
            _playerDiedColor = currentColorId;
            currentColorId = -1;
            transform.localEulerAngles = Vector3.zero;
            playerRigidBody.velocity = Vector3.zero;
            MasterAudio.PlaySoundAndForget("PlayerDie");
            // Vibration is on unless the Vibrate preference has been set to something other than
            // 1.
            if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
            {
                GameManager.Inst.Vibrate(0.25f);
            }
            foreach(ParticleSystem ps in PlayerDieFX)
            {
                ps.Play();
            }
            playerShape.PlayerMesh.SetActive(false);
            if (PlayerCamera != null)
            {
                PlayerCamera.CameraShake();
            }
            else
            {
                Debug.LogWarning("No Camera is selected under PlayerManager. Can not perform CameraShake.");
            }

            playerShape.PlayerGlowFX.Stop();
            playerShape.PlayerTrailFX.Stop();
            TrailRender.enabled = false;
            LevelManager.Inst.LevelDeaths++;
            if( LevelManager.Inst.LevelType == LevelManager.LevelTypes.Survival)
            {
                PlayerHitPoints--;
                HudManager.Inst.GUIHud.UpdateHitPoints();
                if (PlayerHitPoints <= 0)
                {
                    // Survival does not return here, so the respawn steps below still run after
                    // the exit is requested.
                    LevelManager.Inst.ExitSurvival();
                }
            }
            else
            {
                PlayerHitPoints--;
                HudManager.Inst.GUIHud.UpdateHitPoints();
                if (PlayerHitPoints < 0)
                {
                    // The return skips the respawn entirely, because the level restarts.
                    LevelManager.Inst.RestartLevel();
                    return;
                }
            }

            // Resets the node before the coroutine starts, so the fling check and the respawn both
            // use the last safe node.
            PathManager.Inst.currentPathNodeId = PathManager.Inst.lastSafeNodeId;

            // Respawning on a fling node turns fling mode back on for that node. A hunter's catch
            // respawns at the checkpoint instead.
            if (!playerIsHunted && PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].NodeType == PathController.PathNodeTypes.Fling)
            {
                PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().StartFlingMode(true);
            }
            StartCoroutine("setPlayerControls");
        }
    }

	/// <summary>
	/// Reaction to hitting a wall. Input stops, and unless stunned the player is pushed away from
	/// PlayerDirValue. If the current node is a fling node, fling mode restarts. setPlayerControls
	/// then eases the player back to the node centre.
	/// </summary>
	public void PlayerImpact(bool isStunned = false)
	{
		PlayerMovement = false;
		playerIsFlinging = false;
		PlayerCollided = true;
		PlayerTouchControls(PlayerTouchDir.None);
		transform.localEulerAngles = Vector3.zero;
		MasterAudio.PlaySoundAndForget("PlayerImpact");
		if (!isStunned)
		{
			playerRigidBody.AddRelativeForce(-(PlayerDirValue.x * (CollisionBounceSpeed.x * 100)), 0, -(PlayerDirValue.y * (CollisionBounceSpeed.z * 100)));
		}
		PlayerHitFX.Play();
		if (PlayerCamera != null)
		{
			PlayerCamera.CameraShake(0.1f);
		}
		else
		{
			Debug.LogWarning("No Camera is selected under PlayerManager. Can not perform CameraShake.");
		}
		if (PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].NodeType == PathController.PathNodeTypes.Fling)
		{
			PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().StartFlingMode(true);
		}
		StartCoroutine("setPlayerControls");
	}

	/// <summary>
	/// Sends the player to the StartMaze node; it only logs a warning when no PathManager is
	/// active.
	/// </summary>
	public void PlayerEnterMaze()
    {
        if (PathManager.Inst)
        {
            PathManager.Inst.GoToNode(GameObject.FindGameObjectWithTag("StartMaze").GetComponent<PathController>());
        }
        else
        {
            Debug.LogWarning("There is no PathManager active in this scene.");
        }
    }

    /// <summary>
    /// Sends the player to the node tagged ExitMaze.
    /// </summary>
    public void PlayerExitMaze()
    {
        PathManager.Inst.GoToNode(GameObject.FindGameObjectWithTag("ExitMaze").GetComponent<PathController>());
    }

    /// <summary>
    /// Writes the id into GameManager first. An id of 0 or more colours the shape's colour meshes,
    /// trail and glow, and uses base colour 1. A negative id removes all of that and also clears
    /// the temporary aura. The timer text and glow scale are then set to match the temporary aura,
    /// and every ShellLevelSelect refreshes its view.
    /// </summary>
    public void SetPermAura(int colorIdSent)
    {
        Debug.Log("Setting Perma-Aura on PlayerManager...");
        GameManager.Inst.PlayerPermAura = colorIdSent;
        if(colorIdSent >= 0)
        {
            PlayerHasPermAura = true;
            for (int i = 0; i < playerShape.PlayerColorMeshes.Length; i++)
            {
                playerShape.PlayerColorMeshes[i].gameObject.SetActive(true);
                playerShape.PlayerColorMeshes[i].material = LevelManager.Inst.AllColorMaterials[colorIdSent];
            }
            ParticleSystem.MainModule MPS = playerShape.PlayerTrailFX.main;
            MPS.startColor = LevelManager.Inst.LevelFXColors[colorIdSent];
            PlayerColorGlow.gameObject.SetActive(true);
            PlayerColorGlow.transform.localScale = new Vector3(2, 2, 2);
            Color psColor = MPS.startColor.color;
            psColor.a = 0.5f;
            PlayerColorGlow.material.SetColor("_TintColor", psColor);

            playerShape.PlayerGlowFX.gameObject.SetActive(false);
            playerShape.PlayerBaseMesh.material.SetColor("_Color", PlayerBaseColors[1]);
        }
        else
        {
            PlayerHasPermAura = false;
            for (int i = 0; i < playerShape.PlayerColorMeshes.Length; i++)
            {
                playerShape.PlayerColorMeshes[i].gameObject.SetActive(false);
            }
            PlayerColorGlow.gameObject.SetActive(false);
            PlayerColorGlow.transform.localScale = new Vector3(3, 3, 3);
            playerShape.PlayerGlowFX.gameObject.SetActive(true);
            playerShape.PlayerGlowFX.Play();
            playerShape.PlayerBaseMesh.material.SetColor("_Color", PlayerBaseColors[0]);
            // PlayerHasPermAura is already false here, so the setter takes its no-permanent-aura
            // branch and puts the glow effect and base colour back.
            currentColorId = -1;
        }
        TimerText.gameObject.SetActive(false);
        if (currentColorId >= 0)
        {
            TimerText.gameObject.SetActive(true);
            PlayerColorGlow.transform.localScale = new Vector3(3, 3, 3);
        }

        foreach (ShellLevelSelect sls in FindObjectsOfType<ShellLevelSelect>())
        {
            sls.UpdateAura();
        }
    }

    /// <summary>
    /// Acts only in fling mode. The player faces the node's pointer, and a yaw within 15° of a
    /// multiple of 45° snaps to it: 50° gives 45°, 80° gives 90°, 65° stays. The push is flingPower
    /// × 100, so the default 60 gives 6000.
    /// </summary>
    public void FlingPlayer(float flingPower = 60f)
    {
        if (PlayerFlingMode)
        {
            PlayerMovement = false;
            if(MasterAudio.Instance != null)
            {
                MasterAudio.PlaySound("Player_Fling");
            }
            if (PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject != null)
            {
                transform.eulerAngles = PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().PointerObject.transform.eulerAngles;
            }
            else
            {
                Debug.Log("No fling object exists on node: " + PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].gameObject.name);
            }
            if (transform.eulerAngles.y % 45f <= 15f || transform.eulerAngles.y % 45f >= 30f )
            {
                Vector3 newEuler = transform.eulerAngles;
                if(transform.eulerAngles.y % 45f <= 15f )
                {
                    newEuler.y -= newEuler.y % 45f;
                }
                else if(transform.eulerAngles.y % 45f >= 30f)
                {
                    newEuler.y += (45f- newEuler.y % 45f);
                }
                transform.eulerAngles = newEuler;
            }

            playerRigidBody.AddForceAtPosition(transform.forward * (flingPower * 100), Vector3.zero);
            PlayerFlingMode = false;
            PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().isFlinging = false;
            // Started by name, like the other timers; it watches for a fling that never lands.
            StartCoroutine("flingResetTimer");
        }
    }

    /// <summary>
    /// Waits one frame, then counts time while playerIsFlinging stays true. Past 2 seconds it calls
    /// PlayerDie, which sets playerIsFlinging to false and ends the loop.
    /// </summary>
    IEnumerator flingResetTimer()
    {
		yield return null;
        float t = 0f;
        float stall = 2f;
        playerIsFlinging = true;
        while (playerIsFlinging)
        {
            t += Time.deltaTime;
            if(t > stall)
            {
                PlayerDie();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Stops the body and ends fling mode on the node being left before the player is moved, so a
    /// late Jump cannot launch again.
    /// </summary>
    public void FlingLand(FlingNode landing)
    {
        playerRigidBody.velocity = Vector3.zero;
        PlayerFlingMode = false;
        PathManager.Inst.PathList[PathManager.Inst.currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().isFlinging = false;
        if (LoadingManager.Inst != null)
        {
            LoadingManager.Inst.ShowLaunchBtn(false);
        }
        StartCoroutine(landPlayer(landing));
    }

    /// <summary>
    /// Waits one frame, places the player on the landing node, then makes that node both the
    /// current node and the last safe node before calling PlayerReset.
    /// </summary>
    IEnumerator landPlayer(FlingNode transf)
    {
        yield return null;
        float t = 0f;
        Vector3 start = transform.position;
        Vector3 end = transf.transform.position;
        while (t < 1)
        {
            Vector3 newPos = new Vector3(Mathf.SmoothStep(start.x, end.x, t), Mathf.SmoothStep(start.y, end.y, t), Mathf.SmoothStep(start.z, end.z, t));
            transform.position = newPos;
            t += Time.deltaTime;
        }

        // Puts the player exactly on the landing node.
        transform.position = transf.transform.position;
        // Stays 0 if no fling node in PathList points at the landing FlingNode.
        int id = 0;
        // Null entries are skipped; if several entries match, the last one wins.
        for (int i = 0; i < PathManager.Inst.PathList.Count; i++)
        {
            if (PathManager.Inst.PathList[i] != null && PathManager.Inst.PathList[i].NodeType == PathController.PathNodeTypes.Fling)
            {
                if(PathManager.Inst.PathList[i].FlingNodeObject != null)
                {
                    if (PathManager.Inst.PathList[i].FlingNodeObject.GetComponent<FlingNode>() == transf)
                    {
                        id = i;
                    }
                }
            }
        }
        PathManager.Inst.currentPathNodeId = id;
        PathManager.Inst.lastSafeNodeId = id;
        PlayerMovement = true;
        PlayerReset();
    }
	#endregion Awake / Start / Update

	#region Collision
	/// <summary>
	/// Walls cause an impact except in fling mode, where the fling itself decides what happens.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Wall" && !PlayerFlingMode)
        {
            PlayerImpact();
        }
    }

    /// <summary>
    /// Chooses the reaction by the tag of the trigger touched: Paintball, Enemy, Fall or ColorDoor.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Paintball")
        {
            // Counted on every paintball trigger entered, before any other check.
            LevelManager.Inst.LevelAuras++;

            PaintballController _pbc = null;
            // Climbs from the trigger's parent until it finds an object with a
            // PaintballController.
            GameObject GO = other.transform.parent.gameObject;
            while (_pbc == null)
            {
                if (GO.GetComponent<PaintballController>() != null)
                {
                    _pbc = GO.GetComponent<PaintballController>();
                }
                else
                {
                    GO = GO.transform.parent.gameObject;
                }
            }

            // A permanent paintball of the colour already worn removes the permanent aura; any
            // other colour replaces it.
            if (_pbc.isPermaAura)
            {
                if (_pbc.ObjectColor == GameManager.Inst.PlayerPermAura)
                {
                    Debug.Log("Reset Player Aura... " + _pbc.ObjectColor + " == " + GameManager.Inst.PlayerPermAura);
                    SetPermAura(-1);
                }
                else
                {
                    SetPermAura(_pbc.ObjectColor);
                }
            }
            else
            {
                // A normal paintball sets the temporary aura through the setter.
                currentColorId = _pbc.ObjectColor;
            }
            _pbc.Explode();
        }
        else if (other.gameObject.tag == "Enemy")
        {
            EnemyController _ec = null;
            GameObject GO = other.gameObject;
            
            // Climbs until it finds an EnemyController or reaches the root, where _ec stays null.
            while (_ec == null && GO != null)
            {
                if (GO.GetComponent<EnemyController>() != null)
                {
                    _ec = GO.GetComponent<EnemyController>();
                }
                else if(GO.transform.parent != null)
                {
                    GO = GO.transform.parent.gameObject;
                }
                else
                {
                    GO = null;
                }
            }

			if (!playerIsDead)
			{

				// The rainbow colour matches every enemy. Otherwise the enemy dies only if its colour
				// matches the temporary aura or the permanent aura. Without an EnemyController the
				// player always dies.
				if (_ec != null && (currentColorId == (int)LevelManager.LevelColors.Rainbow || _ec.ObjectColor == currentColorId || (PlayerHasPermAura && _ec.ObjectColor == GameManager.Inst.PlayerPermAura)))
				{
					_ec.DestroyEnemy();
				}
				else
				{
                    Debug.Log("Player died");
					PlayerDie();
					if (_ec != null)
					{
						// The enemy's collider reset is started on the enemy, so it runs as the
						// enemy's own coroutine.
						_ec.StartCoroutine("resetEnemyCollider");
					}
				}
			}
        }
        else if (other.gameObject.tag == "Fall")
        {
            Debug.Log("Player Fall...");
            _anim.SetBool("Fall", true);
            // Stopping the body and setting the stuck flag block input until a later PlayerReset.
            playerRigidBody.Sleep();
            playerIsStuck = true;
            PlayerMovement = false;
        }
        else if (other.gameObject.tag == "ColorDoor")
        {
            // The slowdown applies on entering either side, and PlayerReset ends it.
            PlayerMoveSpeed = SlowSpeed;
            DoorController doorCont = null;
            GameObject go = other.gameObject;
            // Checks the trigger object and up to four of its parents for a DoorController.
            for (int i = 0; i < 5; i++)
            {
                if (go.GetComponent<DoorController>() != null)
                {
                    doorCont = go.GetComponent<DoorController>();
                    break;
                }
                else
                {
                    go = go.transform.parent.gameObject;
                }
            }
            if (doorCont != null)
            {
                // The name of the collider touched selects the side, front (true) or back (false),
                // passed to BreakDoor.
                if (other.gameObject.name == "COL_Frontside")
                {
                    doorCont.BreakDoor(true);
                }
                else if(other.gameObject.name == "COL_Backside")
                {
                    doorCont.BreakDoor(false);
                }
                
            }
        }
    }



	#endregion Collision

}
