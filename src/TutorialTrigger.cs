/*
 * A tagged player entering this trigger advances the tutorial screen or hides it, then may switch
 * itself and listed triggers off and switch others on, so triggers can be chained in sequence.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour {

    public enum TriggerTypes { Next, Hide };
    public TriggerTypes Type;
    public bool hideAfterTrigger = true;
    public bool ModifyPosition;
    public GUITutorial.TutorialLocations ScreenLocation;
    public TutorialTrigger[] HideOthers;
    public TutorialTrigger[] ShowOthers;

    public void OnDrawGizmos() {
        // Editor-only marker: a dark blue half-unit wire cube at the trigger's position.
        Gizmos.color = new Color(0, 0, 0.8f);
        Gizmos.DrawWireCube(transform.position, new Vector3(.5f, .5f, .5f));
    }

    // Use this for initialization
    void Start () {
		// Triggers listed in ShowOthers start inactive and appear only once this one fires.
		if(ShowOthers != null && ShowOthers.Length > 0) {
            foreach(var other in ShowOthers) {
                other.gameObject.SetActive(false);
            }
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "PlayerCollision") {
            if (Type == TriggerTypes.Next) {
                FindObjectOfType<GUITutorial>().ShowNextTutorial(ScreenLocation);
            } else {
                FindObjectOfType<GUITutorial>().ShowTutorialObject(false);
            }
            if (hideAfterTrigger) {
                if (HideOthers != null && HideOthers.Length > 0) {
                    foreach (var hideOther in HideOthers) {
                        hideOther.gameObject.SetActive(false);
                    }
                }
                gameObject.SetActive(false);
            }
            // ShowOthers are enabled even after this object has deactivated itself, because the
            // rest of the method still runs.
            if (ShowOthers != null && ShowOthers.Length > 0) {
                foreach (var showOther in ShowOthers) {
                    showOther.gameObject.SetActive(true);
                }
            }
        }
    }
}
