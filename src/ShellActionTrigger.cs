/*
 * Turns a trigger volume into a shop button. When a collider tagged "PlayerCollision" enters, it
 * calls the ShellShop method chosen by ShopActionType through the ShellManager singleton and
 * passes CostAmount. If HideAfterTrigger is set, the collider is switched off before the call and
 * switched back on HideTime seconds later, so the action cannot fire again during that window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using DarkTonic.MasterAudio;

public class ShellActionTrigger : MonoBehaviour
{
    //Shop Action Setup
    [BoxGroup("Action Setup")]
    public ShopActions ShopActionType = ShopActions.PlayerShape;
    public enum ShopActions
    {
        AddTime, SubtractTime, AddSpin, AddColor, ActivateRainbowAura, PlayerShape
    }
    /// <summary>
    /// Odin shows ActivateAction for every action except PlayerShape, and shows playerShape only
    /// for PlayerShape. TriggerAction ignores whichever field is hidden.
    /// </summary>
    [BoxGroup("Action Setup"), HideIf("ShopActionType", Value = ShopActions.PlayerShape)]
    public bool ActivateAction;
    [BoxGroup("Action Setup"), ShowIf("ShopActionType", Value = ShopActions.PlayerShape)]
    public PlayerManager.PlayerShapes playerShape;
    [BoxGroup("Action Setup")]
    public int CostAmount;

    //Extra Actions to Happen
    [BoxGroup("What Happens After Trigger")]
    public bool HideAfterTrigger = true;
    [BoxGroup("What Happens After Trigger")]
    public float HideTime = 1;

    //Shell Manager
    private ShellManager shellManager;

    /// <summary>
    /// Editor-only preview that draws a translucent cyan box and its outline at 75% of the
    /// BoxCollider's size, so the object needs a BoxCollider. The box is axis-aligned in world
    /// space and ignores rotation and scale.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = new Color(0, 1, 1, 0.5f);
            Gizmos.DrawCube(transform.position, GetComponent<BoxCollider>().size * 0.75f);
            Gizmos.DrawWireCube(transform.position, GetComponent<BoxCollider>().size * 0.75f);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerCollision")
        {
            TriggerAction();
        }
    }

    void Start()
    {
        shellManager = ShellManager.Inst;
    }

    private void TriggerAction()
    {
        if (HideAfterTrigger)
        {
            GetComponent<Collider>().enabled = false;
        }

        switch (ShopActionType)
        {
            // AddTime and SubtractTime play no click sound.
            case ShopActions.AddTime:
                shellManager.Shell_Shop.AddTime(ActivateAction, CostAmount);
                break;
            case ShopActions.SubtractTime:
                // SubtractTime always passes false and ignores ActivateAction.
                shellManager.Shell_Shop.AddTime(false, CostAmount);
                break;
            case ShopActions.AddSpin:
                MasterAudio.PlaySoundAndForget("UI_Click", 1);
                shellManager.Shell_Shop.AddSpin(ActivateAction, CostAmount);
                break;
            case ShopActions.AddColor:
                MasterAudio.PlaySoundAndForget("UI_Click", 1);
                shellManager.Shell_Shop.AddColor(ActivateAction, CostAmount);
                break;
            case ShopActions.ActivateRainbowAura:
                MasterAudio.PlaySoundAndForget("UI_Click", 1);
                shellManager.Shell_Shop.ActivateRainbowAura(ActivateAction, CostAmount);
                break;
            case ShopActions.PlayerShape:
                MasterAudio.PlaySoundAndForget("UI_Select", 1);
                shellManager.Shell_Shop.UpdatePlayerShape(playerShape, CostAmount);
                break;
        }

        if (HideAfterTrigger)
        {
            // The coroutine is started by name, so renaming ShowTrigger stops the collider from
            // being re-enabled, and the compiler gives no error.
            StartCoroutine("ShowTrigger");
        }
    }

    IEnumerator ShowTrigger()
    {
        yield return new WaitForSeconds(HideTime);

        GetComponent<Collider>().enabled = true;
    }
}
