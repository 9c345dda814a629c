/*
 * Highlights a hint when the player enters. It shows the highlight, plays its glow, focuses the
 * camera on it for 3 seconds, and hides it after the glow's duration plus 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelHint : MonoBehaviour {

    public GameObject HintBaseObject;
    public GameObject HighlightBase;
    public ParticleSystem HighlightGlow;

	void Start () {
        HintBaseObject.SetActive(true);
        HighlightBase.SetActive(false);
	}

    IEnumerator reset() {
        yield return new WaitForSeconds(HighlightGlow.main.duration + 0.5f);
        HighlightBase.SetActive(false);
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag == "PlayerCollision") {
            HighlightBase.SetActive(true);
            HighlightGlow.Play();
            PlayerManager.Inst.PlayerCamera.CameraFocus(HighlightBase.transform, true, 3f);
            // Restarting reset makes the hide timer count from the latest entry.
            StopCoroutine("reset");
            StartCoroutine("reset");
        }
    }

}
