/*
 * Base for shell screens; ShowUI shows or hides BaseObject through its own active flag.
 */
using UnityEngine;

public class ShellScreen : MonoBehaviour {
    public GameObject BaseObject;

    public bool ShowUI
    {
        get { return BaseObject.activeSelf; }
        set { BaseObject.SetActive(value); }
    }
}
