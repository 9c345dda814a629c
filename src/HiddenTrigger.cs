/*
 * Acts as a coloured switch that flips a HiddenArea when an object tagged PlayerCollision enters
 * its collider. TriggerHiddenArea inverts the area's isHidden, activates each non-null
 * ShowTriggers entry, can deactivate itself, and deactivates each non-null HideOtherTriggers
 * entry. ColorCheck takes its material, object name and glow colour from LevelManager lists
 * indexed by ObjectColor.
 */
using System.Collections.Generic;
using UnityEngine;

public class HiddenTrigger : LevelObject {

    public HiddenArea HiddenAreaObject; 
    public float PlayerStallTime = 0.5f;
    public bool HideAfterTriggered;
    public List<ParticleSystem> GlowFXs = new List<ParticleSystem>();
    public HiddenTrigger[] ShowTriggers;
    public HiddenTrigger[] HideOtherTriggers;

    public void TriggerHiddenArea() {
        HiddenAreaObject.HideArea(!HiddenAreaObject.isHidden);
        if(ShowTriggers.Length != 0) {
            for (int s = 0; s < ShowTriggers.Length; s++) {
                if (ShowTriggers[s] != null) {
                    ShowTriggers[s].gameObject.SetActive(true);
                }
            }
        }
        if (HideAfterTriggered) {
            // Deactivating this object does not end the method, so HideOtherTriggers are still
            // switched off below.
            gameObject.SetActive(false);
        }

        if (HideOtherTriggers.Length != 0) {
            for (int h = 0; h < HideOtherTriggers.Length; h++) {
                if (HideOtherTriggers[h] != null) {
                    HideOtherTriggers[h].gameObject.SetActive(false);
                }
            }
        }
    }

    public void ColorCheck(LevelManager lvlMan) {
        MeshObject.GetComponent<MeshRenderer>().material = lvlMan.AllColorMaterials[ObjectColor];
        gameObject.name = "HiddenTrigger_" + lvlMan.AllColorMaterials[ObjectColor].name;

        if(GlowFXs.Count > 0) {
            for (int g = 0; g < GlowFXs.Count; g++) {
                // MainModule is a struct that writes through to its particle system, so setting
                // startColor on this copy changes the effect.
                ParticleSystem.MainModule tempPS = GlowFXs[g].main;
                tempPS.startColor = lvlMan.LevelFXColors[ObjectColor];
            }
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "PlayerCollision") {
            TriggerHiddenArea();
        }
    }

}
