/*
 * Drives star pickups and their UI copies. On enable, end stars show their mesh and effects,
 * secret stars show only the missing-star effect, and UI stars flag their animator. A player
 * touching an end star ends the maze, while touching a UI star plays its collect animation and
 * refreshes the time display. That refresh waits half a second, then writes the saved level time
 * and swaps between the ultra star and the normal mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class StarController : LevelObject
{
    public enum StarTypes { EndStar, UiStar, SecretStar };
    public StarTypes Type;
    public bool StarCollected;
    public Animator Anim;
    public GameObject UltraStar;
    public int UiStarId;
    public TMP_Text TimeText;
    public Color[] TimeColors;

    public ParticleSystem RotatingFxs;
    public ParticleSystem ShootingStarFx;
    public ParticleSystem MissingStarFx;
    public ParticleSystem OutlineStarFx;

    private Animator _anim;

    private void OnEnable()
    {
        if (Application.isPlaying) {
            if (gameObject.GetComponent<Animator>() != null) {
                _anim = gameObject.GetComponent<Animator>();
            }
            if (Type == StarTypes.EndStar) {
                SetupUi(true);
            } else if (Type == StarTypes.SecretStar) {
                SetupUi(false);
            }

            if (Type == StarTypes.UiStar && _anim != null)
            {
                _anim.SetBool("isUiStar", true);
            }
        }
    }

    /// <summary>
    /// starShown false hides the mesh, the rotating and outline effects and the ultra star and
    /// shows the missing-star effect; true does the reverse except for the ultra star, which only
    /// ShowUltraUi changes, and only when showUltra is set.
    /// </summary>
    public void SetupUi(bool starShown, bool showUltra = false) {
        if (!starShown) {
            MeshObject.SetActive(false);
            RotatingFxs.gameObject.SetActive(false);
            MissingStarFx.gameObject.SetActive(true);
            OutlineStarFx.gameObject.SetActive(false);
            UltraStar.SetActive(false);
            if (TimeColors.Length > 0 && TimeText != null) { 
                TimeText.color = TimeColors[0];
            }
        } else {
            MeshObject.SetActive(true);
            RotatingFxs.gameObject.SetActive(true);
            MissingStarFx.gameObject.SetActive(false);
            OutlineStarFx.gameObject.SetActive(true);
            if (showUltra) {
                // Stopping by name first keeps at most one ShowUltraUi running on this component.
                StopCoroutine("ShowUltraUi");
                StartCoroutine("ShowUltraUi");
            }
        }
    }

    public void ShowUltra(bool doShow = false) {
        if (UltraStar != null) {
            UltraStar.SetActive(doShow);
        }
        if (MeshObject != null) {
            MeshObject.SetActive(!doShow);
        }
    }

    IEnumerator ShowUltraUi() {
        // Accumulates frame time until 0.5 seconds have passed, so the delay follows
        // Time.timeScale.
        for (float waitTime = 0.5f, i = 0; i < waitTime; i += Time.deltaTime) {
            yield return null;
        }
        ShellLevelSelect selection = null;
        if (Type == StarTypes.UiStar) {
            if (TimeText != null) {
                if (TimeColors.Length > 1) {
                    var tmpTransform = transform;
                    // Walks up the parents until one carries a ShellLevelSelect, whose LevelWorld
                    // picks the save slot.
                    while (tmpTransform.parent != null && selection == null) {
                        if (tmpTransform.parent.GetComponent<ShellLevelSelect>() != null) {
                            selection = tmpTransform.parent.GetComponent<ShellLevelSelect>();
                        } else {
                            tmpTransform = tmpTransform.parent;
                        }
                    }
                    // Each run flips the display: with the ultra star hidden the text shows
                    // GetTime100, and if the level state is 2 the colour becomes TimeColors[1] and
                    // the ultra star appears, so the next run shows GetLevelTimeText in
                    // TimeColors[0] and hides it again.
                    TimeText.text = UltraStar.activeSelf ? SaveManager.GetLevelTimeText((int)selection.LevelWorld, UiStarId) : SaveManager.GetTime100((int)selection.LevelWorld, UiStarId);
                    if (SaveManager.GetLevelState((int)selection.LevelWorld, UiStarId) == 2) {
                        TimeText.color = UltraStar.activeSelf ? TimeColors[0] : TimeColors[1];
                        ShowUltra(!UltraStar.activeSelf);
                    }
                }
            }
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerCollision") {
            if (Type == StarTypes.EndStar){
                // Secret stars match neither branch and do nothing on contact.
                SaveManager.PlayerStarsSaved += 1;
                LevelManager.Inst.ExitMaze();
            } else if(Type == StarTypes.UiStar) {
                _anim.SetTrigger("Collect");
                StopCoroutine("ShowUltraUi");
                StartCoroutine("ShowUltraUi");
            }
        }
    }
}
