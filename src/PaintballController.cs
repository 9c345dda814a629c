/*
 * A collectible paintball. Start caches the Animator and re-enables the collect collider. Explode
 * plays the effects, turns the collider off, starts the HUD aura timer and counts the pickup in
 * SaveManager. ColorCheck uses ObjectColor to pick the material and effect colour from
 * LevelManager and passes them on to any linked pillars.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PaintballController : LevelObject
{
    #region Variables
    public bool isPermaAura;
    public float PaintTimeLength = 30f;
    public List<ParticleSystem> GlowFx = new List<ParticleSystem>();

    public Collider PaintCollider;
    public ParticleSystem ExplodeFx;
    public WallController[] PillarObjects;

    private Animator _anim;
    #endregion

    #region Functions
    private void Start()
    {
        if (Application.isPlaying)
        {
            _anim = gameObject.GetComponent<Animator>();
            ResetPaintball();
        }
    }

    public void Explode()
    {
        if (ExplodeFx != null)
        {
            ExplodeFx.Play();
        }
        _anim.Play("Paintball_Explode");

        // With the collider off, the ball cannot be collected again until ResetPaintball runs.
        PaintCollider.enabled = false;
        if (MasterAudio.Instance != null)
        {
            MasterAudio.PlaySoundAndForget("Collect_Paintball");
        }

        if (HudManager.Inst != null)
        {
            // The timer length grows by 2 for each saved aura-time level; for example, 30 with
            // level 3 gives 36.
            HudManager.Inst.GUIHud.StartAuraTimer(ObjectColor, PaintTimeLength + (SaveManager.PlayerAuraTimeLevelSaved * 2));
        }
        SaveManager.PlayerAurasSaved += 1;
    }

    public void ResetPaintball()
    {
        PaintCollider.enabled = true;
    }

    public void ColorCheck(LevelManager lvlMan)
    {
        // ObjectColor indexes both AllColorMaterials and LevelFXColors, so it must be in range for
        // each.
        MeshObject.GetComponent<MeshRenderer>().material = lvlMan.AllColorMaterials[ObjectColor];
        gameObject.name = "Paintball_" + lvlMan.AllColorMaterials[ObjectColor].name;

        if (GlowFx.Count > 0)
        {
            for (int i = 0; i < GlowFx.Count; i++)
            {
                ParticleSystem.MainModule ma = GlowFx[i].main;
                ma.startColor = lvlMan.LevelFXColors[ObjectColor];
            }
        }

        // if PillarObjects are set, change their color as well when set.
        if (PillarObjects.Length != 0)
        {
            foreach(WallController PillarObj in PillarObjects)
            {
                // Pillars take the paintball's colour index as well as its material.
                PillarObj.ObjectColor = ObjectColor;
                PillarObj.MeshObject.GetComponent<MeshRenderer>().material = lvlMan.AllColorMaterials[ObjectColor];
            }
        }
    }
    #endregion
}
