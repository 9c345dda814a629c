using UnityEngine;
using TMPro;
using BeautifyEffect;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// In-level HUD. Handles the discovery percent, hit points with a gradual refill, the colour aura
/// timer and the pause transition.
/// </summary>
public class GUIHud : MonoBehaviour
{
    public int TotalPellets;
    public GameObject PauseButton;
    public TMP_Text PelletCountText;

    [Header("Hit Points")]
    public GameObject HitPointsArea;
    public GameObject[] HitPointHearts;
    public Slider[] HitPointFills;
    public float healthFillSpeed = 1f;
    public GameObject FlingButton;

    public Image PauseFade;

    // Timer Data
    private float totalTime = 30f;
    private float currentTime = 30f;
    private bool timerIsActive = false;
    private int ColorIdAura;
    public bool timerIsPaused = false;
    /// <summary>
    /// The index of the health bar that is currently refilling. It is set from the current hit
    /// points before fillHealth starts.
    /// </summary>
    private int currentHealthFillId = 3;

    void Start()
    {
        SetUpHud();
    }

    
    public void SetUpHud()
    {
        UpdatePellets();
        SetFlingState(false);

        // The button is hidden straight away, then shown again after 3 s by a coroutine. Passing
        // doHide=false with a delay always ends up showing it.
        PauseButtonHide(true);      // Instant, no delay
        PauseButtonHide(false, 3);  // Wait, then re-display

        // No fading on a new level load
        PauseFade.gameObject.SetActive(false);

        // Set up hitpoints
        HitPointsArea.gameObject.SetActive(true);
        UpdateHitPoints();
    }

    public void UpdatePellets()
    {
        if (PelletCountText)
        {
            PelletCountText.text = LevelManager.Inst.DiscoverAmount.ToString() + "%";
        }
    }

    // Update the Hit Points, including hearts and bars
    public void UpdateHitPoints()
    {
        // First deactivate all of the hearts
        foreach (GameObject heart in HitPointHearts)
        {
            heart.SetActive(false);
        }
        // Now enable only the totals we have
        for (int i = 0; i < SaveManager.PlayerHitPoints; i++)
        {
            HitPointHearts[i].SetActive(true);
        }

        // Fill up the hitpoint bar
        // First deactivate all of them
        foreach (Slider hp in HitPointFills)
            hp.gameObject.SetActive(false);

        for (int i = 0; i < PlayerManager.Inst.PlayerHitPoints; i++)
        {
            HitPointFills[i].gameObject.SetActive(true);
            HitPointFills[i].value = 1;
        }

        // Fill vals in
        if (LevelManager.Inst.LevelType != LevelManager.LevelTypes.Survival)
        {
            // When the player is below their saved maximum, the next empty bar is refilled.
            // Survival levels never refill.
            if (PlayerManager.Inst.PlayerHitPoints >= 0 && PlayerManager.Inst.PlayerHitPoints < SaveManager.PlayerHitPoints)
            {
                StopCoroutine("fillHealth");
                currentHealthFillId = PlayerManager.Inst.PlayerHitPoints;
                StartCoroutine("fillHealth");
            }
        }
    }

    IEnumerator fillHealth()
    {
        yield return null;

        // Get old value
        float t = 0;
        HitPointFills[currentHealthFillId].gameObject.SetActive(true);
        // The refill stops if hit points reach 3 some other way. In that case no point is added.
        while (t < 1 && PlayerManager.Inst.PlayerHitPoints < 3)
        {
            HitPointFills[currentHealthFillId].value = t;
            t += Time.deltaTime / healthFillSpeed;
            yield return null;
        }

        // Done, add one to HP level
        if (t >= 1)
        {
            // The refill adds one point, capped at the saved maximum. UpdateHitPoints then starts
            // the next bar until the player is full again.
            PlayerManager.Inst.PlayerHitPoints++;
            if (PlayerManager.Inst.PlayerHitPoints > SaveManager.PlayerHitPoints)
                PlayerManager.Inst.PlayerHitPoints = SaveManager.PlayerHitPoints;
        }

        UpdateHitPoints();
    }

    public void StartLevelTimer()
    {
        StopCoroutine("LevelTimerGo");
        StartCoroutine("LevelTimerGo");
    }
    IEnumerator LevelTimerGo()
    {
        yield return null;
    }

    public void StartAuraTimer(int colorId, float totalTimeSent = 30f)
    {
        ColorIdAura = colorId;
        totalTime = totalTimeSent;
        StopCoroutine("AuraTimerGo");
        StartCoroutine("AuraTimerGo");
    }
    IEnumerator AuraTimerGo()
    {
        timerIsActive = true;
        // The colour is multiplied by 1.75 to brighten the timer text beyond the level FX colour.
        PlayerManager.Inst.TimerText.color = LevelManager.Inst.LevelFXColors[ColorIdAura] * 1.75f;

        // Fade in all doors
        DoorController[] doors = FindObjectsOfType<DoorController>();
        foreach (DoorController door in doors)
            door.ShowDoor(true);

        yield return null;

        currentTime = totalTime;
        PlayerManager.Inst.TimerText.text = currentTime.ToString();

        while (timerIsActive && currentTime > 0)
        {
            // While paused or on the map, the loop waits and does not count down, so the aura
            // keeps its remaining time.
            if (timerIsPaused || LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause || LevelManager.Inst.LevelState == LevelManager.LevelStates.Map)   // Pause the game and keep from firing out
            {
                yield return null;
                continue;
            }
            PlayerManager.Inst.TimerText.text = currentTime.ToString("f1");
            currentTime -= Time.deltaTime;

            yield return null;
        }

        // Exit timer ends up here
        yield return null;
        StopTimer();
    }

    public void StopTimer()
    {
        // Only the aura stops; a health refill or a pending pause-button reveal runs on.
        StopCoroutine("AuraTimerGo");
        timerIsActive = false;
        PlayerManager.Inst.currentColorId = -1;
        if (PlayerManager.Inst.PlayerHasPermAura)
            PlayerManager.Inst.SetPermAura(GameManager.Inst.PlayerPermAura);

        // Fade out all doors
        DoorController[] doors = FindObjectsOfType<DoorController>();
        foreach (DoorController door in doors)
            door.ShowDoor(false);
    }

    public void PauseButtonHide(bool doHide = false, float withDelay = 0f)
    {
        if (withDelay <= 0)
            PauseButton.gameObject.SetActive(!doHide);

        else
        {
            StartCoroutine(delayPauseOnScreen(withDelay));
        }
    }

    IEnumerator delayPauseOnScreen(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        PauseButton.gameObject.SetActive(true);
    }

    public void PauseButtonGo()
    {
        if (LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause)
            return;

        // HERE WE SEND YOU BACK TO THE LAST CHECKPOINT AND OPEN MENU
        HudManager.Inst.GUIPause.ShowUI = true;
        HudManager.Inst.GUIHud.HitPointsArea.SetActive(false);
        // The state is set before the fade starts, so a second press while the fade is running
        // hits the early return above.
        LevelManager.Inst.LevelState = LevelManager.LevelStates.Pause;

        // Save where we paused from
        HudManager.Inst.GUIPause.pauseFromNodeId = PathManager.Inst.currentPathNodeId;

        // Send the player back to the last checkpoint
        PathManager.Inst.currentPathNodeId = PathManager.Inst.GetPathNodeId(HudManager.Inst.GUIPause.StartNode);
        LevelManager.Inst.SetMapViewArea();

        StartCoroutine("pauseGame");
        PlayerManager.Inst.PlayerCamera.Play("Camera_Elevator_Intro");
    }

    IEnumerator pauseGame()
    {
        // Fade out
        PauseFade.gameObject.SetActive(true);
        float fadeTime = 1f; // Seconds
        float t = 0;
        Color newAlpha = PauseFade.color;
        while (t < fadeTime)
        {
            PauseFade.color = Color.Lerp(newAlpha, Color.white, t);
            t += Time.deltaTime / fadeTime;
            yield return null;
        }
        PauseFade.color = Color.white;

        // Move the player
        PlayerManager.Inst.TeleportPlayer(HudManager.Inst.GUIPause.StartNode.transform, true);
        PauseButton.SetActive(false);

        // Camera going from storm to elevator - view will fade in
        // Show the menu after half of the total time
        PlayerManager.Inst.PlayerCamera.Play("Camera_Elevator_Out");

        // Fade in
        t = 0;
        while (t < fadeTime)
        {
            PauseFade.color = Color.Lerp(Color.white, newAlpha, t);
            // The fade back in divides by half the duration, so it takes about 0.5 s, while the
            // fade out takes 1 s.
            t += Time.deltaTime/(fadeTime/2);
            yield return null;
        }
        PauseFade.color = newAlpha;
        PauseFade.gameObject.SetActive(false);

        // Show the Menu button throughout the game session
        LoadingManager.Inst.ShowExitButton(true);
    }

    public void SetFlingState(bool isFlingReady)
    {
    }

    public void FlingPlayer()
    {
    }
}
