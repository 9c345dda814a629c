/*
 * Turns a pellet into a one-time pickup: when an object tagged PlayerCollision enters its trigger,
 * it hides the mesh, disables the collider, plays the effect and credits the pellet's value to the
 * saved counts. The value is the PelletTypes number, so a Bundle adds 20 pellets.
 */
using UnityEngine;

public class PelletController : MonoBehaviour {
    public enum PelletTypes {
        Single=1,
        Bundle=20,
        MegaBundle=60
    }

    public PelletTypes Type = PelletTypes.Single;
    public GameObject MeshObject;
    public ParticleSystem CollectFX;
    public GameObject RoundObject;
    public AnimationClip CollectAnimation;

    private Animation animationObject;
    private BoxCollider boxCollider;

    /// <summary>
    /// Restores the visible, collectable state, so every pellet starts ready to be picked up.
    /// </summary>
    private void Start()
    {
        animationObject = GetComponent<Animation>();
        MeshObject.SetActive(true);
        CollectFX.gameObject.SetActive(true);
        boxCollider = this.gameObject.GetComponent<BoxCollider>();
        boxCollider.enabled = true;
    }

    private void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "PlayerCollision") {
            //Toggle mesh off
            MeshObject.SetActive(false);
            // With the collider disabled the trigger cannot fire again, so the pellet is collected
            // only once.
            boxCollider.enabled = false;

            //Play collect effect
            CollectFX.Play();

            //Update user data
            SaveManager.PlayerPelletSaved += (int)Type;
            int total;
            // The lifetime total grows by the pellet value while it is at least the saved count,
            // and otherwise it is raised to match that count: total 100 with saved 40 gives 41 and
            // 101, while total 30 with saved 40 gives 41 and 41.
            if(SaveManager.PlayerTotalPellets >= SaveManager.PlayerPelletSaved) { 
                total = SaveManager.PlayerTotalPellets + (int)Type;
                SaveManager.PlayerTotalPellets = total;
            } else {
                total = SaveManager.PlayerPelletSaved;
            }

            SaveManager.PlayerTotalPellets = total;

            // Single pellets set DiscoverAmount; larger pellets play the collect animation
            // instead.
            if (Type == PelletTypes.Single)
                LevelManager.Inst.DiscoverAmount = 1;
            else
                animationObject.Play(CollectAnimation.name);

            // Survival levels skip the HUD and PlayerManager refresh.
            if (LevelManager.Inst.LevelType != LevelManager.LevelTypes.Survival) { 
                //Update HUD
                if(HudManager.Inst != null) {
                    HudManager.Inst.GUIHud.UpdatePellets();
                }

                //Update Player manager
                if(PlayerManager.Inst != null) {
                    PlayerManager.Inst.UpdatePellets();
                }
            }
        }
    }
}
