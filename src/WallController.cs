/*
 * Handles the presentation of a maze wall or pillar. ShowWall drives the animator's doShow flag,
 * UpdateColors assigns a material to one of up to three meshes, and WallHighlight recolours
 * ColorObject once and records the colour id in AccentColor.
 */
using UnityEngine;

public class WallController : LevelObject
{
    public enum WallTypes { Wall, Pillar };
    public enum PillarTypes { Standard, Corner, Intersection, Middle, Square, EndCap };
    public enum WallSettings { Standard, Outer, Special, Menu };
    public Animator Anim;
    public WallTypes WallType;
    public WallSettings WallSetting;
    public bool HasThirdObject;
    public GameObject ThirdObject;
    public GameObject ColorObject;
    public float WallLength = 1f;
    public int ThirdColor = 1;
    public bool PillarSpecial;
    public PillarTypes PillarType;
    public bool SplitColor;

    public int AccentColor = 1;
    public bool MiddleBounce;

    private bool isHighlighted;

    public void ShowWall(bool doShow) {
        Anim.SetBool("doShow", doShow);
    }

    /// <summary>
    /// objectId 1 sets the main mesh and, when LockColors is set, the secondary mesh too; 2 and 3
    /// set the secondary and third meshes if present; any other id falls back to the main mesh.
    /// </summary>
    public void UpdateColors(Material matSent, int objectId = 1) {
        switch (objectId) {
            case 1:
                MeshObject.GetComponent<MeshRenderer>().material = matSent;
                if(LockColors) if(SecondaryObject != null) SecondaryObject.GetComponent<MeshRenderer>().material = matSent;
                break;
            case 2:
                if(SecondaryObject != null) SecondaryObject.GetComponent<MeshRenderer>().material = matSent;
                break;
            case 3:
                if(ThirdObject != null) ThirdObject.GetComponent<MeshRenderer>().material = matSent;
                break;
            default:
                MeshObject.GetComponent<MeshRenderer>().material = matSent;
                break;
        }
    }

    public void WallHighlight (Material matSent, int matId, bool activate = true) {
        // Only Standard walls react, and only once: after a call with activate true, isHighlighted
        // blocks later calls, so the particle burst does not replay while a detector keeps hitting
        // the wall.
        if (WallSetting == WallSettings.Standard && isHighlighted == false && ColorObject != null ) {
            ColorObject.GetComponent<MeshRenderer>().material = matSent;
            AccentColor = matId;
            if(ColorObject.transform.GetChild(0) != null) {
                ColorObject.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }
            
            isHighlighted = activate;
        }
    }
}
