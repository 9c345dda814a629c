/*
 * Moves BaseObject back and forth between two points around the local position it had when
 * enabled, easing each leg with SmoothStep inside a coroutine, and puts it back on disable.
 * OnEnable captures the start position, SetWantedPos derives the two end points from it, and
 * MoveObjectGo drives the loop. SetColors separately tints the assigned renderers and particle
 * systems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingObject : MonoBehaviour
{
    #region Variables
    public float Distance1 = 1.0f;
    public float Distance2 = 1.0f;
    public float MoveSpeed = 1.0f;
    public int ObjectColor = 0;
    public int ObjectColorSecondary = 0;

    public List<MeshRenderer> ColorObjects = new List<MeshRenderer>();
    public List<MeshRenderer> ColorObjectsSecondary = new List<MeshRenderer>();
    public List<ParticleSystem> ColorFx = new List<ParticleSystem>();

    public Transform BaseObject;
    /// <summary>
    /// Only UpDown changes the axis to y; LeftRight and TopBottom both move along x.
    /// </summary>
    public MoverDirections MoveDir;
    public bool MoveAtStart;

    /// <summary>
    /// True means the current leg runs from _endPosition2 to _endPosition1; it flips after each
    /// leg.
    /// </summary>
    private bool _isMoving = false;
    private bool _movingDirection = true;
    private Vector3 _startPosition = Vector3.zero;
    private Vector3 _endPosition1;
    private Vector3 _endPosition2;

    public enum MoverDirections
    {
        LeftRight,
        TopBottom,
        UpDown
    }
    #endregion

    #region Functions
    public void SetColors(Material matSent, Color colorSent)
    {
        if (ColorObjects.Count > 0)
        {
            for (int i = 0; i < ColorObjects.Count; i++)
            {
                ColorObjects[i].material = matSent;
            }
        }

        if (ColorFx.Count > 0)
        {
            for (int i = 0; i < ColorFx.Count; i++)
            {
                ParticleSystem.MainModule ma = ColorFx[i].main;
                ma.startColor = colorSent;
            }
        }
    }

    private void OnEnable()
    {
        if (BaseObject == null)
        {
            Debug.LogWarning("No base object is selected for MovingObject: " + gameObject.name);
            return;
        }

        // Both end points are offset from where BaseObject was placed, e.g. Distance1 2 and
        // Distance2 3 give x from 2 left of it to 3 right of it.
        _startPosition = BaseObject.localPosition;
        SetWantedPos();

        if (MoveAtStart)
        {
            _isMoving = true;
            MoveObjectGo();
        }
    }

    private void OnDisable()
    {
        if (BaseObject != null)
        {
            // Restoring here makes the next OnEnable capture the placed position instead of
            // wherever the object stopped.
            BaseObject.localPosition = _startPosition;
        }
        _isMoving = false;
    }

    /// <summary>
    /// Reads _startPosition, so calling it before OnEnable has run measures the end points from
    /// Vector3.zero.
    /// </summary>
    public void SetWantedPos()
    {
        _endPosition1 = _startPosition;
        _endPosition2 = _startPosition;

        if (MoveDir == MoverDirections.UpDown)
        {
            _endPosition1.y -= Distance1;
            _endPosition2.y += Distance2;
        }
        else
        {
            _endPosition1.x -= Distance1;
            _endPosition2.x += Distance2;
        }
    }

    public void MoveObjectGo()
    {
        // Because the coroutine is started by name, stopping it by name first ends any running
        // loop, so calling this twice does not leave two loops fighting over the position.
        StopCoroutine("moveObjectGo");
        StartCoroutine("moveObjectGo");
    }

    private IEnumerator moveObjectGo()
    {
        // _isMoving is only checked between legs, so clearing it lets the current leg finish
        // first.
        while (_isMoving)
        {
            float t = 0;
            while (t < 1.0f)
            {
                if (_movingDirection)
                {
                    BaseObject.localPosition = Vector3.Lerp(_endPosition2, _endPosition1, Mathf.SmoothStep(0, 1, t));
                }
                else
                {
                    BaseObject.localPosition = Vector3.Lerp(_endPosition1, _endPosition2, Mathf.SmoothStep(0, 1, t));
                }

                // Each leg advances t by MoveSpeed per second, so a MoveSpeed of 0.5 gives a leg
                // of about two seconds.
                t += Time.deltaTime * MoveSpeed;
                yield return new WaitForFixedUpdate();
            }
            _movingDirection = !_movingDirection;
        }
        yield return null;
    }
    #endregion
}
