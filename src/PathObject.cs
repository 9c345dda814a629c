/*
 * A component holding a LockToGround flag, true by default, that also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PathObject : MonoBehaviour
{
    public bool LockToGround = true;
}
