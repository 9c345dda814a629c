/*
 * Base component for path-following enemies. Start caches the Animator, calls the overridable
 * SetUp and places the enemy on its current path node. Re-enabling an active enemy runs
 * ResetEnemy, which restores colliders and meshes. It then starts path movement for sliding and
 * spawned enemies and the overridable AnimateEnemy for the other non-boss types. MoveEnemy runs
 * one of two movement coroutines chosen by PathType. They share nodeId and currentPosition, and
 * disabling the object resets nodeId.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
	public enum EnemyTypes
	{
		Boss,
		Sliding,
		Ring,
		Roller,
		Spinner,
		Spawner,
		Laser,
		Spawned
	}

	public enum EnemyPathOrder
	{
		Straight,
		Loop,
		PingPong,
		PingPongLoop,
		Random
	}

	public enum RingTypes
	{
		Full,
		Half,
		Quarter
	}

	/// <summary>
	/// Start point of the leg being interpolated. It is updated to each reached node and reset from
	/// the transform by ResetEnemy.
	/// </summary>
	private Vector3 currentPosition = Vector3.zero;

	public int ObjectColor;

    public bool isActive;
    public bool isMoving;

	public EnemyTypes Type = EnemyTypes.Sliding;

	public EnemyPathOrder PathType = EnemyPathOrder.Loop;
	public GameObject EnemyMesh;
    public GameObject[] EnemyMeshes;
	public List<ParticleSystem> EnemyFX = new List<ParticleSystem>();
    public List<ParticleSystem> DefeatFX = new List<ParticleSystem>();
    public TrailRenderer TrailObject;
    public float EnemySpeed = 1f;
    public float DelayMove = 0f;
	public List<Transform> PathList = new List<Transform>();
    [HideInInspector] public Animator _anim;

    private int nodeId = 0;

    void Start()
    {
        if (GetComponent<Animator>() != null)
        {
            _anim = GetComponent<Animator>();
        }
        SetUp();
        SetUpPath();
    }

    void OnEnable()
    {
        if (isActive)
        {
            ResetEnemy();
        }
    }

    void OnDisable()
    {
        nodeId = 0;
    }

	public virtual void SetUp()
	{
		Debug.Log("Basic Enemy Component Attached..... Check object " + gameObject.name + "and assign proper Enemy Component");
	}

	/// <summary>
	/// Spawners are not snapped to a node. nodeId is 0 here unless a pass has advanced it.
	/// </summary>
	public void SetUpPath()
	{
		if (PathList.Count > 0 && Type != EnemyTypes.Spawner)
		{
			currentPosition = PathList[nodeId].position;
			transform.position = currentPosition;
		}
    }

    public virtual void AnimateEnemy()
    {
        
    }

    public virtual void ResetEnemy()
    {
        if (gameObject.GetComponent<Animator>() != null)
        {
            gameObject.GetComponent<Animator>().speed = 1f;
        }
        if(gameObject.GetComponent<Collider>() != null)
        {
            gameObject.GetComponent<Collider>().enabled = true;
        }
        if (EnemyMesh != null)
        {
            if(Type == EnemyTypes.Spinner)
            {
                EnemyMesh.GetComponent<Collider>().enabled = true;
            }
            EnemyMesh.SetActive(true);
        }
        if (EnemyMeshes.Length > 0)
        {
            foreach (GameObject mesh in EnemyMeshes)
            {
                mesh.SetActive(true);
            }
        }
        // Resuming from the present position makes the next leg start where the object actually
        // is.
        currentPosition = transform.position;
        if (Type == EnemyTypes.Sliding || Type == EnemyTypes.Spawned)
        {
            MoveEnemy();
        }
        else if(Type != EnemyTypes.Boss)
        {
            AnimateEnemy();
        }
    }

    /// <summary>
    /// Stopping by name first means that only one instance of the chosen path coroutine runs after
    /// each call.
    /// </summary>
    public void MoveEnemy()
    {
        if (PathList.Count > 0)
        {
            isMoving = true;
            if (PathType == EnemyPathOrder.Random)
            {
                StopCoroutine("randomPath");
                StartCoroutine("randomPath");
            }
            else
            {
                StopCoroutine("moveAlongPath");
                StartCoroutine("moveAlongPath");
            }
        }
    }

    IEnumerator moveAlongPath()
	{
        // Forward pass. On the last node, Loop and Random wrap to node 0, so with 3 nodes the legs
        // are 0 to 1, 1 to 2, then 2 to 0. Other orders keep the last node, and the position check
        // skips that zero-length leg.
        for (int i = 0; i < PathList.Count; i++)
        {
            if (DelayMove > 0)
            {
                yield return new WaitForSeconds(DelayMove);
            }
            float t = 0f;
            if (nodeId < PathList.Count - 1)
            {
                nodeId = i + 1;
            }
            else
            {
                if (PathType == EnemyPathOrder.Loop || PathType == EnemyPathOrder.Random)
                {
                    nodeId = 0;
                }
            }
            Vector3 nextPosition = PathList[nodeId].position;
            // t gains deltaTime times EnemySpeed each step, so each leg takes about 1/EnemySpeed
            // seconds whatever its length: about 0.5 seconds at speed 2.
            while (isMoving && t < 1f && nextPosition != currentPosition)
            {
                transform.position = Vector3.Lerp(currentPosition, nextPosition, t);
                t += Time.deltaTime * EnemySpeed;
                yield return new WaitForFixedUpdate();
            }
            currentPosition = nextPosition;
        }
        
		if (PathType == EnemyPathOrder.PingPong || PathType == EnemyPathOrder.PingPongLoop)
		{
			// Backward pass from the last node to node 0. With 3 nodes, j = 2 moves to node 1 and
			// j = 1 moves to node 0.
			for (int j = (PathList.Count - 1); j > 0; j--)
			{
                if (DelayMove > 0)
                {
                    yield return new WaitForSeconds(DelayMove);
                }
                float t = 0f;
                if (nodeId > 0)
                {
                    nodeId = j - 1;
                }
                else
                {
                    nodeId = 0;
                }
                Vector3 nextPosition = PathList[nodeId].position;
                while (isMoving && t < 1f)
                {
                    transform.position = Vector3.Lerp(currentPosition, nextPosition, t);
                    t += Time.deltaTime * EnemySpeed;
                    yield return new WaitForFixedUpdate();
                }
                currentPosition = nextPosition;
			}
		}
        if (PathType == EnemyPathOrder.Loop || PathType == EnemyPathOrder.PingPongLoop)
        {
            // Restarts the whole pass; this copy ends here, so the spawner reset below only runs
            // for non-looping paths.
            MoveEnemy();
            yield break;
        }

        // Under a spawner, a finished path hides the mesh, waits 0.35 seconds, clears the trail
        // and puts the enemy back on node 0. It then deactivates the enemy until it is enabled
        // again.
        if (transform.parent != null && transform.parent.GetComponent<EnemyController>() != null && transform.parent.GetComponent<EnemyController>().Type == EnemyTypes.Spawner)
        {
            EnemyMesh.SetActive(false);
            yield return new WaitForSeconds(0.35f);
            TrailObject.time = 0f;
            transform.position = PathList[0].position;
            currentPosition = transform.position;
            nodeId = 0;
            EnemyMesh.SetActive(true);
            gameObject.SetActive(false);
        }
        yield return null;
	}

    /// <summary>
    /// Moves between random nodes until isMoving is false. The target's position is re-read on
    /// every step, so a moving node is followed. currentNodeId starts at 0 whatever the real
    /// position is.
    /// </summary>
    IEnumerator randomPath()
    {
        int currentNodeId = 0;
        int nextNodeId = Random.Range(0, PathList.Count);
        while (isMoving)
        {
            if (DelayMove > 0)
            {
                yield return new WaitForSeconds(DelayMove);
            }
            float t = 0f;
            nextNodeId = Random.Range(0, PathList.Count);
            // Rerolls so the enemy never picks the node it is on. With a single node it keeps node
            // 0.
            while (nextNodeId == currentNodeId && PathList.Count > 1)
            {
                nextNodeId = Random.Range(0, PathList.Count);
            }
            Vector3 nextPosition = PathList[nextNodeId].position;
            while (isMoving && t < 1f)
            {
                nextPosition = PathList[nextNodeId].position;
                transform.position = Vector3.Lerp(currentPosition, nextPosition, t);
                t += Time.deltaTime * EnemySpeed;
                yield return new WaitForFixedUpdate();
            }
            currentPosition = nextPosition;
            currentNodeId = nextNodeId;
            yield return null;
        }
        yield return null;
    }
}
