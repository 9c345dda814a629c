using UnityEngine;

/// <summary>
/// Spins its transform while enabled, SpinSpeed degrees per second on each axis.
/// </summary>
public class ObjectSpin : MonoBehaviour
{
    public Vector3 SpinSpeed = new Vector3(0f, 180f, 0f);

    void Update()
    {
        transform.Rotate(SpinSpeed * Time.deltaTime);
    }
}
