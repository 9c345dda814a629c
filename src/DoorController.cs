using UnityEngine;

/// <summary>
/// A door in ObjectColor, shown while an aura runs. It breaks for an aura that would defeat an enemy
/// of its colour and knocks the player back otherwise.
/// </summary>
public class DoorController : LevelObject
{
    Animator _anim;

    void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    public void ShowDoor(bool doShow)
    {
        _anim.SetBool("Show", doShow);
    }

    /// <summary>
    /// Breaks toward the side the player came from and turns the door's collision off, so the
    /// player passes.
    /// </summary>
    public void BreakDoor(bool front)
    {
        PlayerManager pm = PlayerManager.Inst;
        if (pm.currentColorId == (int)LevelManager.LevelColors.Rainbow || ObjectColor == pm.currentColorId || (pm.PlayerHasPermAura && ObjectColor == GameManager.Inst.PlayerPermAura))
        {
            _anim.SetTrigger(front ? "BreakFront" : "BreakBack");
            foreach (Collider col in GetComponentsInChildren<Collider>())
            {
                col.enabled = false;
            }
        }
        else
        {
            pm.PlayerImpact();
        }
    }
}
