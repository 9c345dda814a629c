/*
 * Tints a safe node's icon white while active, and with the level's FX colour at index ObjectColor
 * while inactive, and mirrors the flag into an optional animator bool. ActivateSafeNode changes
 * the state and refreshes both at once.
 */
using UnityEngine;

public class SafeNode : MonoBehaviour
{
    public bool isActive;
    public int ObjectColor;
    public MeshRenderer SafeNodeIcon;
    public ParticleSystem[] Fxs;

    Animator _anim;
    void Start()
    {
        if (GetComponent<Animator>() != null) {
            _anim = GetComponent<Animator>();
        }
        if (Application.isPlaying) {
            UpdateColor();
        }
    }
    public void ActivateSafeNode(bool doActivate)
    {
        isActive = doActivate;
        UpdateColor();
    }
    public virtual void UpdateColor()
    {
        if (isActive) {
            SafeNodeIcon.material.SetColor("_TintColor", Color.white);
        } else {
            // ObjectColor must be a valid index into LevelManager.Inst.LevelFXColors.
            SafeNodeIcon.material.SetColor("_TintColor", LevelManager.Inst.LevelFXColors[ObjectColor]);
        }

        // The animator parameter is written only when there is one and it differs from isActive.
        if(_anim != null && _anim.GetBool("isActive") != isActive) {
            _anim.SetBool("isActive", isActive);
        }
    }
}
