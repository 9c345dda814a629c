using System.Collections;
using UnityEngine;

/// <summary>
/// The main camera. Follows the player at Offset (ZoomOutOffset while ZoomOut is set), closing
/// MoveDamping times the frame time of the gap each frame, and can shake or look at a target.
/// </summary>
public class CameraController : MonoBehaviour
{
    public bool IsFollowing = true;
    public float MoveDamping = 5f;
    public bool ZoomOut;
    public Vector3 Offset = new Vector3(0f, 12f, -6f);
    public Vector3 ZoomOutOffset = new Vector3(0f, 20f, -10f);
    public float ShakeAmount = 0.2f;

    private Animator _anim;
    private Transform focusTarget;
    private float shakeTime, focusTime;

    void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    void LateUpdate()
    {
        Transform target = focusTarget != null ? focusTarget : (PlayerManager.Inst != null ? PlayerManager.Inst.transform : null);
        if (target == null || (!IsFollowing && focusTarget == null))
        {
            return;
        }
        Vector3 wanted = target.position + (ZoomOut ? ZoomOutOffset : Offset);
        transform.position = Vector3.Lerp(transform.position, wanted, MoveDamping * Time.deltaTime);
    }

    public void Play(string stateName)
    {
        if (_anim != null)
        {
            _anim.Play(stateName);
        }
    }

    public void CameraShake(float shakeLength = 0.25f)
    {
        shakeTime = shakeLength;
        StopCoroutine("shakeCamera");
        StartCoroutine("shakeCamera");
    }

    IEnumerator shakeCamera()
    {
        while (shakeTime > 0)
        {
            transform.position += new Vector3(Random.Range(-ShakeAmount, ShakeAmount), 0f, Random.Range(-ShakeAmount, ShakeAmount));
            shakeTime -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Looks at the target for focusLength seconds, then follows the player again; doFocus false
    /// ends a focus at once.
    /// </summary>
    public void CameraFocus(Transform target, bool doFocus, float focusLength)
    {
        focusTarget = doFocus ? target : null;
        focusTime = focusLength;
        StopCoroutine("endFocus");
        if (doFocus)
        {
            StartCoroutine("endFocus");
        }
    }

    IEnumerator endFocus()
    {
        yield return new WaitForSeconds(focusTime);
        focusTarget = null;
    }
}
