/*
 * Shows or hides one level area. One second after Start, it applies the inspector's isHidden flag
 * through HideArea. HideArea sets an attached Animator's "Hide" bool, toggles the extra objects
 * and hands pellet visibility to the HidePellets coroutine. HidePellets waits half a second, then
 * shows or hides each path's child named "Pellet".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HiddenArea : LevelObject {

    public float CameraFocusTime = 1f;
    public bool isHidden;
    public StarController HiddenStar;
    public List<PathController> HiddenPathList = new List<PathController>();
    public List<GameObject> HideOtherObjects = new List<GameObject>();

    Animator anim;
    /// <summary>
    /// HidePellets reads this each time it sets a pellet, so a later HideArea call decides the
    /// state of pellets that an earlier run has not reached yet.
    /// </summary>
    bool pelletsAreHidden;

	// Use this for initialization
	void Start () {
        if (gameObject.GetComponent<Animator>() != null) {
            anim = gameObject.GetComponent<Animator>();
        }
        StartCoroutine("delayedStart");
	}

    IEnumerator delayedStart() {
        yield return new WaitForSeconds(1f);
        HideArea(isHidden);
    }

    public void HideArea(bool doHide) {
        isHidden = doHide;
        if (anim != null) {
            anim.SetBool("Hide", doHide);
        }

        if (HiddenPathList.Count > 0) {
            pelletsAreHidden = doHide;
            StartCoroutine("HidePellets");
        }

        if (HideOtherObjects.Count > 0) {
            for (int hide = 0; hide < HideOtherObjects.Count; hide++) {
                // Objects in this list are set active when the area is hidden and inactive when it
                // is shown, the reverse of the pellets.
                HideOtherObjects[hide].SetActive(doHide);
            }
        }
    }

    IEnumerator HidePellets() {
        yield return new WaitForSeconds(0.5f);
        for (int h = 0; h < HiddenPathList.Count; h++) {
            if (HiddenPathList[h].SpawnPellet) {
                Transform pelletTrans = HiddenPathList[h].transform.Find("Pellet");
                if (pelletTrans != null) {
                    // The wait sits inside the null check, so only pellets that are found add
                    // delay, e.g. 10 pellets finish 0.5 + 10 × 0.02 = 0.7 s after the call.
                    yield return new WaitForSeconds(0.02f);
                    pelletTrans.gameObject.SetActive(!pelletsAreHidden);
                }
            }
        }
        yield return null;
    }

    IEnumerator DelayCameraFocus() {
        yield return new WaitForSeconds(CameraFocusTime);
        PlayerManager.Inst.PlayerCamera.CameraFocus(HiddenStar.transform, true, CameraFocusTime * 2f);
        yield return null;
    }

}
