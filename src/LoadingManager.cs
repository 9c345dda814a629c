using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that outlives scene loads. Shows the loading and death screens around scene loads and
/// holds the on-screen exit button, launch button and D-pad.
/// </summary>
public class LoadingManager : MonoBehaviour
{
    public enum LoadingVisual
    {
        Fade,
        Elevator
    }

    private static LoadingManager _instance;

    public static LoadingManager Inst
    {
        get { return _instance; }
    }

    public GameObject LoadingScreenObject;
    public GameObject DeathScreenObject;
    public TMP_Text DeathDistanceText;
    public GameObject ExitButton;
    public GameObject LaunchButton;
    public GameObject Dpad;
    public float LoadingTime = 1f;
    public AudioMixerSnapshot[] GameAudioSnapshots;

    private Animator _anim;
    private string sceneToLoad;

    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(gameObject);
        _anim = GetComponent<Animator>();
        ShowDpad(PlayerPrefs.GetInt("MoveType", 0) == 1);
    }

    /// <summary>
    /// Shows the loading screen, then loads the scene after LoadingTime seconds.
    /// </summary>
    public void LoadingScreen(string sceneName, int fromWorld)
    {
        sceneToLoad = sceneName;
        LoadingScreenObject.SetActive(true);
        StopCoroutine("loadSceneGo");
        StartCoroutine("loadSceneGo");
    }

    IEnumerator loadSceneGo()
    {
        yield return new WaitForSeconds(LoadingTime);
        SceneManager.LoadScene(sceneToLoad);
    }

    /// <summary>
    /// Hides the loading and death screens once a scene has loaded.
    /// </summary>
    public void LoadingOut(LoadingVisual visual)
    {
        if (_anim != null)
        {
            _anim.Play("Loading_" + visual.ToString() + "_Out");
        }
        LoadingScreenObject.SetActive(false);
        DeathScreenObject.SetActive(false);
    }

    /// <summary>
    /// Shows the death screen, with the distance when there is one, then loads the level again.
    /// </summary>
    public void LoadDeathSequence(int distance)
    {
        DeathScreenObject.SetActive(true);
        DeathDistanceText.text = distance > 0 ? distance.ToString() + " M" : "";
        sceneToLoad = SceneManager.GetActiveScene().name;
        StopCoroutine("loadSceneGo");
        StartCoroutine("loadSceneGo");
    }

    public void ShowExitButton(bool doShow)
    {
        ExitButton.SetActive(doShow);
    }

    public void ShowLaunchBtn(bool doShow = true)
    {
        LaunchButton.SetActive(doShow);
    }

    public void ShowDpad(bool doShow)
    {
        Dpad.SetActive(doShow);
    }
}
