/*
 * Holds the single instance that gives other code access to the hud, pause and end-level screens
 * through HudManager.Inst.
 */
using UnityEngine;

public class HudManager : MonoBehaviour {

    private static HudManager _instance;

    public GUIHud GUIHud;
    public GUIPause GUIPause;
    public GUIEndLevel GUIEndLevel;

    public UnityEngine.UI.Text DebugText;

    #region Instance
    public static HudManager Inst
    {
        get { return _instance; }
    }

    void Awake()
    {
        // The first instance is kept; later copies destroy their whole GameObject, so Inst keeps
        // pointing to the first.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }
    #endregion

    void Start()
    {
        // Set on (during edits the objects will be off)
        this.GUIHud.gameObject.SetActive(true);
        // Activating the pause screen before hiding it runs its OnEnable setup once.
        this.GUIPause.gameObject.SetActive(true);
        this.GUIPause.ShowUI = false;
    }

    public void ShowHud(bool doShow)
    {
        this.GUIHud.gameObject.SetActive(doShow);
    }

    public void SetDebugText(string newText, bool addToText = false)
    {
        if (DebugText != null)
        {
            if (addToText)
                DebugText.text += newText;
            else DebugText.text = newText;
        }
    }
}
