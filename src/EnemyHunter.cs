/*
 * An enemy that waits at a start node until the player enters its view trigger, then follows the
 * player's recorded route node by node. StartFollow seeds PathManager's recorded list with the
 * start node and starts recording. goToNode then moves between the first two entries and removes
 * the front entry after each segment, so the list is consumed as a queue. Movement halts while the
 * level is paused, on the map or InPortal is set, and ends when the level ends or the player is
 * hunted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyHunter : Enemy
{
	public float ViewRadius = 10;
	public CapsuleCollider ViewCollider;
	public PathController StartNode;

	[HideInInspector]
	public Vector3 enemyPosition;
	[HideInInspector]
	public int currentPathNodeId;
	[HideInInspector]
	public int nextPathNodeId;
	[HideInInspector]
	public bool InPortal;


	private void Start()
	{
		ViewCollider.enabled = true;
		// The view trigger's radius is taken from ViewRadius at start.
		ViewCollider.radius = ViewRadius;
		transform.position = StartNode.transform.position;

	}

	public void StartFollow()
	{
		Debug.Log("*** START FOLLOWING PLAYER ***");
		PathManager.Inst.RecordedList.Add(PathManager.Inst.GetPathNodeId(StartNode));
		PathManager.Inst.StartRecording(true);
		if (GetComponent<Collider>() != null)
		{
			// Its own collider is turned off so further player contacts do not start a second
			// follow.
			GetComponent<Collider>().enabled = false;
		}
		StartCoroutine("startFollowing");
	}
	IEnumerator startFollowing()
	{
		yield return new WaitForSeconds(DelayMove);
		transform.position = PathManager.Inst.PathList[PathManager.Inst.RecordedList[0]].transform.position;
        yield return null;
        GoHunter();
	}

	public void GoHunter()
	{
		StartCoroutine("goToNode");
	}
	IEnumerator goToNode()
    {
        bool isGoingToNode = true;
        float t = 0;
        while (LevelManager.Inst.LevelState != LevelManager.LevelStates.End && !PlayerManager.Inst.playerIsHunted && isGoingToNode)
        {
            while (LevelManager.Inst.LevelState == LevelManager.LevelStates.Pause || LevelManager.Inst.LevelState == LevelManager.LevelStates.Map || InPortal)
            {
                yield return null;
            }

            // t advances at EnemySpeed segments per second: a speed of 2 covers one node-to-node
            // segment in half a second.
            t += Time.deltaTime * EnemySpeed;
            // Waits while fewer than two nodes are recorded or either node is missing, holding the
            // hunter in place.
            while (PathManager.Inst.RecordedList.Count < 2 || PathManager.Inst.PathList[PathManager.Inst.RecordedList[0]] == null || PathManager.Inst.PathList[PathManager.Inst.RecordedList[1]] == null)
            {
                yield return null;
            }
            transform.position = Vector3.Lerp(PathManager.Inst.PathList[PathManager.Inst.RecordedList[0]].transform.position, PathManager.Inst.PathList[PathManager.Inst.RecordedList[1]].transform.position, t);
            if (t >= 1)
            {
                isGoingToNode = false;
            }
            yield return null;
        }

        if (LevelManager.Inst.LevelState != LevelManager.LevelStates.End && !PlayerManager.Inst.playerIsHunted)
        {
            if (PathManager.Inst.RecordedList.Count > 0)
            {
                // Dropping the finished segment's start makes the reached node the new origin, and
                // GoHunter then starts a fresh segment with t at 0.
                PathManager.Inst.RecordedList.RemoveAt(0);
            }
            GoHunter();
        }
        yield return null;
    }

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "PlayerCollision")
		{
			StartFollow();
		}
	}
}
