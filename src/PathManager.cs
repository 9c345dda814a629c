/*
 * Moves the player between path nodes held in PathList, whose list index serves as each node's id.
 * MovePlayer picks the current node's neighbour in the requested direction and hands it to
 * GoToNode, which resolves its index and starts movePlayerToNode. If there is no neighbour and the
 * node is not locked, movePlayerFree slides the player in a straight line instead. After each
 * arrival, a node that is not an intersection passes the player on along NextNode or PreviousNode,
 * so one command can run a whole corridor. The single instance is reachable through Inst, and
 * PlayerManager.Inst must exist before any move because every step reads and writes it.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class PathManager : MonoBehaviour {
    public enum PathDirections {
        None,
        Up,
        Down,
        Left,
        Right
    }
    private static PathManager _instance;
    public static PathManager Inst { get { return _instance; } }

    /// <summary>
    /// Node ids used by every other member are indices into this list, so reordering it changes
    /// which node each id names.
    /// </summary>
    public List<PathController> PathList = new List<PathController>();
    public GameObject PelletPrefab;
    public GameObject SafeNodePrefab;
    public GameObject FlingNodePrefab;
    public PathController PathStartNode;
    [HideInInspector]
    public bool isMovingBack;
    /// <summary>
    /// Node the player stands on; it changes only when a node-to-node move finishes without a
    /// collision or death.
    /// </summary>
    [HideInInspector]
    public int currentPathNodeId;
    /// <summary>
    /// Target of the current or last move, set by GoToNode.
    /// </summary>
    [HideInInspector]
    public int nextPathNodeId = 1;
    [HideInInspector]
    public int lastSafeNodeId;
    /// <summary>
    /// Last Checkpoint node reached; that node is turned into a SafeNode on arrival, so each
    /// checkpoint is recorded once.
    /// </summary>
    public int lastCheckpointId;
    public bool isRecording;
    /// <summary>
    /// RecordedList is trimmed only when it already holds more than RecordCount entries, so it
    /// settles at RecordCount + 1; with 10 it keeps 11 node ids.
    /// </summary>
    public int RecordCount = 10;
    public List<int> RecordedList = new List<int>();
    private int pathDirectionId;

    /// <summary>
    /// Returns the index of the last entry equal to pc, or 0 when pc is not in the list, which
    /// looks the same as the first node.
    /// </summary>
    public int GetPathNodeId(PathController pc) {
        int returnValue = 0;
        for(int i = 0; i < PathList.Count; i++) {
            if(pc == PathList[i]) {
                returnValue = i;
            }
        }

        return returnValue;
    }

    void Awake() {
        // Only the first instance registers itself; any later one destroys its whole GameObject.
        if(_instance != null) {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
    }

    void Start() {
        InitPlayer();
    }

    public void InitPlayer() {
        StartCoroutine("initPlayer");
    }

    private IEnumerator initPlayer() {
        // Polls once per frame until PlayerManager has registered itself, since every later line
        // dereferences it.
        while(!PlayerManager.Inst) {
            yield return null;
        }

        PlayerManager.Inst.transform.position = PathStartNode.transform.position;
        PlayerManager.Inst.playerShape.PlayerTrailFX.Stop();

        // Only shell levels make the start node current and, after a delay, carry on from a
        // FlowThru start node to its NextNode.
        if(LevelManager.Inst.LevelType == LevelManager.LevelTypes.Shell) {
            currentPathNodeId = GetPathNodeId(PathStartNode);
            yield return new WaitForSeconds(1.8f);
            if(PathStartNode.NodeType == PathController.PathNodeTypes.FlowThru) {
                GoToNode(PathStartNode.NextNode);
            }
        }

        yield return null;
    }

    #region Movement Commands
    /// <summary>
    /// Passing false stops recording and empties RecordedList; passing true keeps what is already
    /// recorded.
    /// </summary>
    public void StartRecording(bool doStart=true) {
        isRecording = doStart;
        if(!doStart) {
            RecordedList.Clear();
        }
    }

    public void MovePlayer(PathDirections moveDirection) {
        //Check if we are moving back
        isMovingBack = false;
        // Reversing into BackDirection at an intersection marks the whole run as backwards, so
        // arrivals at plain nodes follow PreviousNode instead of NextNode.
        if(PathList[currentPathNodeId].IsIntersection && PathList[currentPathNodeId].BackDirection == moveDirection) { 
            isMovingBack = true;
        }

        // Cleared so that a free move sets only the one axis of the chosen direction;
        // PathDirections.None matches no case and leaves the player where it is.
        PlayerManager.Inst.PlayerDirValue = Vector2.zero;
        switch(moveDirection)
        {
            // A linked neighbour wins; otherwise an unlocked node lets the player slide freely off
            // the path, and a locked node just ends the move. The other three cases follow the
            // same pattern.
            case PathDirections.Up:
                if(PathList[currentPathNodeId].UpNode != null) {
                    // Index into PathSpeedChange and PathSpeeds: Up 0, Right 1, Down 2, Left 3,
                    // NextNode 4, PreviousNode 5. It is set first, because the move's first step
                    // reads it.
                    pathDirectionId = 0;
                    GoToNode(PathList[currentPathNodeId].UpNode);
                } else if(!PathList[currentPathNodeId].IsLocked) {
                    PlayerManager.Inst.PlayerDirValue.y = 1;
                    StartCoroutine("movePlayerFree");
                } else {
                    PlayerManager.Inst.isMoving = false;
                }

                break;

            case PathDirections.Down:
                if(PathList[currentPathNodeId].DownNode != null) {
                    pathDirectionId = 2;
                    GoToNode(PathList[currentPathNodeId].DownNode);
                } else if(!PathList[currentPathNodeId].IsLocked) {
                    PlayerManager.Inst.PlayerDirValue.y = -1;
                    StartCoroutine("movePlayerFree");
                } else {
                    PlayerManager.Inst.isMoving = false;
                }

                break;
            case PathDirections.Left:
                if(PathList[currentPathNodeId].LeftNode != null) {
                    pathDirectionId = 3;
                    GoToNode(PathList[currentPathNodeId].LeftNode);
                } else if(!PathList[currentPathNodeId].IsLocked) {
                    PlayerManager.Inst.PlayerDirValue.x = -1;
                    StartCoroutine("movePlayerFree");
                } else {
                    PlayerManager.Inst.isMoving = false;
                }

                break;

            case PathDirections.Right:
                if(PathList[currentPathNodeId].RightNode != null) {
                    pathDirectionId = 1;
                    GoToNode(PathList[currentPathNodeId].RightNode);
                } else if(!PathList[currentPathNodeId].IsLocked) {
                    PlayerManager.Inst.PlayerDirValue.x = 1;
                    StartCoroutine("movePlayerFree");
                } else {
                    PlayerManager.Inst.isMoving = false;
                }

                break;
        }
    }

    public void GoToNode(PathController pcSent) {
        // The last matching index wins; if pcSent is not in PathList, nextPathNodeId keeps its
        // previous value and the move heads there.
        for(int i = 0; i < PathList.Count; i++) { 
            if(pcSent == PathList[i]) {
                nextPathNodeId = i;
            }
        }

        StartCoroutine("movePlayerToNode");
    }

    private IEnumerator movePlayerToNode() {
        //Translate node locations into vector3s
        Vector3 currentNode = PathList[currentPathNodeId].transform.position;
        Vector3 nextNode = PathList[nextPathNodeId].transform.position;
        Vector3 playerPos = PlayerManager.Inst.transform.position;

        //Disable player control and set moving variables to true.
        PlayerManager.Inst.PlayerMovement = false;
        PlayerManager.Inst.isMoving = true;
        PlayerManager.Inst.playerShape.PlayerTrailFX.Play();

        // Moves to nodes tagged EnterMaze make no sound; the idle volume is raised for the move
        // and set back to -1 after it.
        if(PathList[nextPathNodeId].gameObject.tag != "EnterMaze" && MasterAudio.Instance != null) { 
            MasterAudio.PlaySoundAndForget("PlayerMove");
            PlayerManager.Inst.setIdleVolume = 0.5f;
        }

        //Set the player direction to the correct value
        PlayerManager.Inst.PlayerDirValue = Vector2.zero;

        //Check if we are in fling mode
        if(PlayerManager.Inst.PlayerFlingMode) {
            PlayerManager.Inst.PlayerFlingMode = false;
            //Disengage player from a fling node
            if(PathList[currentPathNodeId].NodeType == PathController.PathNodeTypes.Fling && PathList[currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>() != null) {
                PathList[currentPathNodeId].FlingNodeObject.GetComponent<FlingNode>().StartFlingMode(false);
            }
        }

        //Generate correct direction for movement
        if(nextNode.x > currentNode.x) {
            PlayerManager.Inst.PlayerDirValue.x = 1;
        }

        if(nextNode.x < currentNode.x) {
            PlayerManager.Inst.PlayerDirValue.x = -1;
        }

        if(nextNode.z > currentNode.z) {
            PlayerManager.Inst.PlayerDirValue.y = 1;
        }

        if(nextNode.z < currentNode.z) {
            PlayerManager.Inst.PlayerDirValue.y = -1;
        }

        //Use Lerp to move the player along the path
        float t = 0;
        // Each fixed step places the player at SmoothStep(t) between the two nodes, then advances
        // t by deltaTime times speed times the origin node's multiplier, using the per-direction
        // value when PathSpeedChange is set for it. With speed 2 and multiplier 1.5, t grows by 3
        // per second, so the move takes about a third of a second. Speed is reread every step, so
        // a change takes effect mid-move.
        while(t < 1 && !PlayerManager.Inst.PlayerCollided && !PlayerManager.Inst.playerIsDead) {
            float speed = PlayerManager.Inst.PlayerMoveSpeed;
            playerPos = new Vector3(Mathf.SmoothStep(currentNode.x, nextNode.x, t), Mathf.SmoothStep(currentNode.y, nextNode.y, t), Mathf.SmoothStep(currentNode.z, nextNode.z, t));
            PlayerManager.Inst.transform.position = playerPos;
            if(PathList[currentPathNodeId].PathSpeedChange[pathDirectionId]) { 
                t += Time.deltaTime * (speed * PathList[currentPathNodeId].PathSpeeds[pathDirectionId]);
            }
            else {
                t += Time.deltaTime * (speed * PathList[currentPathNodeId].PathSpeed);
            }
           
            yield return new WaitForFixedUpdate();
        }

        // The target node is recorded even when the move was cut short by a collision or death.
        if(isRecording) {
            if(RecordedList.Count > RecordCount) {
                RecordedList.RemoveAt(0);
            }
               
            RecordedList.Add(nextPathNodeId);
        }

        //Reset player values
        PlayerManager.Inst.isMoving = false;
        PlayerManager.Inst.playerShape.PlayerTrailFX.Stop();

        PlayerManager.Inst.setIdleVolume = -1f;

        //Check if we are at our last node, or if the play has been touched by a ghost.
        if(!PlayerManager.Inst.PlayerCollided && !PlayerManager.Inst.playerIsDead) {
            if(LevelManager.Inst.LevelState != LevelManager.LevelStates.End && !PlayerManager.Inst.playerIsStuck) {
                PlayerManager.Inst.PlayerMovement = true;
            }

            PlayerManager.Inst.transform.position = nextNode;
            currentPathNodeId = nextPathNodeId;

            //check if we should be moving back AND if we are at a normal node
            if(!PathList[currentPathNodeId].IsIntersection && PathList[currentPathNodeId].gameObject.tag != "EndMaze") { 
                if(PathList[currentPathNodeId].NextNode != null && !isMovingBack) {
                    pathDirectionId = 4;
                    GoToNode(PathList[currentPathNodeId].NextNode);
                } else if(PathList[currentPathNodeId].PreviousNode != null && isMovingBack) { 
                    pathDirectionId = 5;
                    GoToNode(PathList[currentPathNodeId].PreviousNode);
                }
            } else if(PathList[currentPathNodeId].SafeNodeActive) {
                if(PathList[lastSafeNodeId].SafeNodeObject != null) { 
                    PathList[lastSafeNodeId].SafeNodeObject.GetComponent<SafeNode>().ActivateSafeNode(false);
                }

                lastSafeNodeId = currentPathNodeId;

                if(PathList[lastSafeNodeId].SafeNodeObject != null) {
                    PathList[lastSafeNodeId].SafeNodeObject.GetComponent<SafeNode>().ActivateSafeNode(true);
                }
            }

            //Check if the current node is a checkpoint we should save
            if (PathList[currentPathNodeId].NodeType == PathController.PathNodeTypes.Checkpoint) {
                lastCheckpointId = currentPathNodeId;
                PathList[currentPathNodeId].NodeType = PathController.PathNodeTypes.SafeNode;
            }

        }

        yield return new WaitForFixedUpdate();
    }

    private IEnumerator movePlayerFree() {
        Vector3 playerPos = PlayerManager.Inst.transform.position;
        PlayerManager.Inst.PlayerMovement = false;

        //Set move speed for the player
        float speed = PlayerManager.Inst.MoveSpeed / 10;

        // Runs until the player dies, collides, or code outside this coroutine hands control back
        // by setting PlayerMovement.
        while(!PlayerManager.Inst.playerIsDead && !PlayerManager.Inst.PlayerCollided && !PlayerManager.Inst.PlayerMovement) {
            playerPos.x += PlayerManager.Inst.PlayerDirValue.x * speed;
            playerPos.z += PlayerManager.Inst.PlayerDirValue.y * speed;
            PlayerManager.Inst.transform.position = playerPos;

            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    #endregion
}
