/*
 * A node in the level's path graph. It links to neighbours in four directions for junctions and to
 * next and previous nodes for flow-through runs, and its NodeType picks how the editor draws it
 * and its links. At Start it can spawn a pellet, counted in LevelManager's DiscoverTotal, and a
 * safe-node or fling-node icon from PathManager's prefabs. A coroutine then waits for the icon's
 * component and pushes colour and rotation into it. PathManager.Inst and LevelManager.Inst must
 * exist by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PathObject))]
public class PathController : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// This flag is only drawn here: locked Intersection nodes get a yellow ring.
    /// </summary>
    public bool IsLocked;
    public PathNodeTypes NodeType;
    public bool IsIntersection;
    public bool SpawnPellet = true;
    public bool PelletOnly;
    public bool SafeNodeActive = false;
    /// <summary>
    /// Colour index handed to the spawned SafeNode or FlingNode as its ObjectColor.
    /// </summary>
    public int SafeNodeColor = 8;
    public GameObject SafeNodeObject;

    /// <summary>
    /// Next and previous links are the ones drawn when a FlowThru or PelletOnly node is selected.
    /// </summary>
    public PathController NextNode;
    public PathController PreviousNode;

    /// <summary>
    /// Directional links, drawn when a node of any other type is selected.
    /// </summary>
    public PathController UpNode;
    public PathController DownNode;
    public PathController LeftNode;
    public PathController RightNode;

    public float PathSpeed = 1.0f;
    public float[] PathSpeeds = new float[6];
    public bool[] PathSpeedChange = new bool[6];
    /// <summary>
    /// The link in this direction gets an extra white centre line in the selected gizmo.
    /// </summary>
    public PathManager.PathDirections BackDirection;

    public LevelSection CheckpointSection;

    // The Fling direction node properties
    public PathManager.PathDirections FlingDirection = PathManager.PathDirections.Up;
    /// <summary>
    /// Halved into the fling icon's RotationAngle; a value of exactly 90 also turns the icon 45
    /// degrees further.
    /// </summary>
    public float FlingAngle = 180f;
    public float FlingPower = 20f;
    public GameObject FlingNodeObject;
    [Range(-180f, 180f)]
    public float FlingRotation;
    /// <summary>
    /// Copied to the fling icon only when true, so false leaves the prefab's own setting.
    /// </summary>
    public bool ZoomOutCamera;

    public enum PathNodeTypes
    {
        Intersection,
        FlowThru,
        PelletOnly,
        SafeNode,
        Fling,
        Checkpoint

    }
    #endregion

    #region Functions
    public void OnDrawGizmos()
    {
        // Each type gets its own shape and colour, and for most types a wire outline of the same
        // shape marks nodes that spawn a pellet. PelletOnly has no case of its own and falls to
        // the grey default.
        switch (NodeType)
        {
            case (PathNodeTypes.Intersection):
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(transform.position, 0.5f);

                if (SpawnPellet)
                {
                    Gizmos.DrawWireSphere(transform.position, 0.5f);
                }

                // The locked ring is drawn for Intersection nodes only.
                if (IsLocked)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawWireSphere(transform.position, 0.75f);
                }
                break;

            case (PathNodeTypes.Fling):
                Gizmos.color = Color.yellow;
                // Draws an X 0.2 above the node: first from (-1,-1) to (1,1) in x and z, then,
                // with z negated, from (-1,1) to (1,-1).
                Vector3 flingRotArrow = new Vector3(1f, 0, 1f);
                Vector3 flingRotArrowHeight = new Vector3(0, 0.2f, 0);
                Gizmos.DrawLine(transform.position + flingRotArrowHeight - flingRotArrow, transform.position + flingRotArrowHeight + flingRotArrow);
                flingRotArrow.z = flingRotArrow.z * -1;
                Gizmos.DrawLine(transform.position + flingRotArrowHeight - flingRotArrow, transform.position + flingRotArrowHeight + flingRotArrow);
                Gizmos.DrawCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));

                if (SpawnPellet)
                {
                    Gizmos.DrawWireCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));
                }
                break;

            case (PathNodeTypes.FlowThru):
                Gizmos.color = Color.blue;
                Gizmos.color = new Color(0.2f, 1, 1, 1);
                Gizmos.DrawSphere(transform.position, 0.5f);
                if (SpawnPellet)
                {
                    Gizmos.DrawWireSphere(transform.position, 0.5f);
                }
                break;

            case (PathNodeTypes.SafeNode):
                Gizmos.color = Color.yellow;
                Gizmos.DrawCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));
                if (SpawnPellet)
                {
                    Gizmos.DrawWireCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));
                }
                break;

            case (PathNodeTypes.Checkpoint):
                // Checkpoints draw a flat white slab with a yellow cube inside and show no pellet
                // outline, whatever SpawnPellet says.
                Gizmos.color = Color.white;
                Gizmos.DrawCube(transform.position, new Vector3(1.7f, 0.5f, 1.7f));
                Gizmos.DrawWireCube(transform.position, new Vector3(1.7f, 0.5f, 1.7f));

                Gizmos.color = Color.yellow;
                Gizmos.DrawCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));
                Gizmos.DrawWireCube(transform.position, new Vector3(0.8f, 0.8f, 0.8f));
                break;

            default:
                Gizmos.color = Color.gray;
                Gizmos.DrawSphere(transform.position, 0.5f);
                if (SpawnPellet)
                {
                    Gizmos.DrawWireSphere(transform.position, 0.5f);
                }
                break;
        }
    }

    public void OnDrawGizmosSelected()
    {
        // Selected nodes other than PelletOnly show a flat 3 by 3 area, cyan for FlowThru and
        // green otherwise; PelletOnly shows a smaller 2 by 2 grey one.
        if (NodeType != PathNodeTypes.PelletOnly)
        {
            // Show selected node area as green.
            if (NodeType == PathNodeTypes.FlowThru)
            {
                Gizmos.color = new Color(0, 0.8f, 0.8f, 0.2f);
            }
            else
            {
                Gizmos.color = new Color(0, 1, 0, 0.2f);
            }
            Gizmos.DrawCube(transform.position, new Vector3(3, 0.3f, 3));
            if (NodeType == PathNodeTypes.FlowThru)
            {
                Gizmos.color = new Color(0, 0.8f, 0.8f, 1);
            }
            else
            {
                Gizmos.color = Color.green;
            }

            Gizmos.DrawWireCube(transform.position, new Vector3(3, 0.3f, 3));
        }
        else
        {
            // Show selected node area as grey.
            Gizmos.color = new Color(1, 1, 1, 0.2f);
            Gizmos.DrawCube(transform.position, new Vector3(2f, 0.3f, 2f));
            Gizmos.color = Color.grey;
            Gizmos.DrawWireCube(transform.position, new Vector3(2f, 0.3f, 2f));
        }

        // Draw lines to connected notes if they're not Flow Through nodes.
        if (NodeType != PathNodeTypes.FlowThru && NodeType != PathNodeTypes.PelletOnly)
        {
            // Neighbour marker cubes are shifted 0.4 off the neighbour's centre: Up toward -z,
            // Down toward +z, Left toward +x and Right toward -x.
            Vector3 pathOffset = new Vector3(0f, 0f, 0f);
            const float offsetSize = 0.4f;
            
            // Up Node - + POSITION : + DIRECTION
            // Red Node                 |   W  |
            Gizmos.color = new Color(1, 0, 0, 0.8f);
            if (UpNode != null)
            {
                pathOffset.z = -offsetSize;
                Gizmos.DrawCube(UpNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(UpNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.color = new Color(1, 0, 0, 1);
                // Link lines are raised 0.1 and pushed sideways: Up by -0.2 in x, Down by +0.2,
                // Left by -0.25 in z and Right by +0.25. Two links to the same neighbour therefore
                // show as separate lines, while the white back-direction line runs through the
                // middle at zero offset.
                Gizmos.DrawLine(transform.position + new Vector3(-0.2f, 0.1f, 0), UpNode.transform.position + new Vector3(-0.2f, 0.1f, 0));

                if (BackDirection == PathManager.PathDirections.Up)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, 0), UpNode.transform.position + new Vector3(0, 0.1f, 0));
                }
            }

            // Down Node - + POSITION : - DIRECTION
            // Green Node               |   E  |
            Gizmos.color = new Color(0, 1, 0, 0.8f);
            if (DownNode != null)
            {
                pathOffset.z = offsetSize;
                Gizmos.DrawCube(DownNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(DownNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.color = new Color(0, 1, 0, 1);
                Gizmos.DrawLine(transform.position + new Vector3(0.2f, 0.1f, 0), DownNode.transform.position + new Vector3(0.2f, 0.1f, 0));

                if (BackDirection == PathManager.PathDirections.Down)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, 0), DownNode.transform.position + new Vector3(0, 0.1f, 0));
                }
            }

            // Left Node
            pathOffset.z = 0;
            // The z reset just above matters: Left and Right only set x, so without it their cubes
            // would keep the z shift left by Up or Down.
            Gizmos.color = new Color(0, 0, 1, 0.8f);
            if (LeftNode != null)
            {
                pathOffset.x = offsetSize;
                Gizmos.DrawCube(LeftNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(LeftNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.color = new Color(0, 0, 1, 1);
                Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, -0.25f), LeftNode.transform.position + new Vector3(0, 0.1f, -0.25f));

                if (BackDirection == PathManager.PathDirections.Left)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, 0), LeftNode.transform.position + new Vector3(0, 0.1f, 0));
                }
            }

            // Right Node
            Gizmos.color = new Color(1, 0.9f, 0, 0.8f);
            if (RightNode != null)
            {
                pathOffset.x = -offsetSize;
                Gizmos.DrawCube(RightNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(RightNode.transform.position + pathOffset, new Vector3(1, 1, 1));
                Gizmos.color = new Color(1, 0.9f, 0, 1);
                Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, 0.25f), RightNode.transform.position + new Vector3(0, 0.1f, 0.25f));

                if (BackDirection == PathManager.PathDirections.Right)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawLine(transform.position + new Vector3(0, 0.1f, 0), RightNode.transform.position + new Vector3(0, 0.1f, 0));
                }
            }

            pathOffset.x = 0f;
        }
        else
        {
            // Flow Through Nodes only have connections to the Next and Previous nodes.
            Gizmos.color = new Color(0, 0.9f, 0.7f, 1);
            // Next and previous are drawn as cubes centred on those nodes, with their lines offset
            // by +0.1 and -0.1 so the two runs stay apart.
            if (NextNode != null)
            {
                Gizmos.DrawCube(NextNode.transform.position, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(NextNode.transform.position, new Vector3(1, 1, 1));
                Gizmos.DrawLine(transform.position + new Vector3(0.1f, 0.1f, 0.1f), NextNode.transform.position + new Vector3(0.1f, 0.1f, 0.1f));
            }

            Gizmos.color = new Color(0.7f, 0f, 0.9f, 1);
            if (PreviousNode != null)
            {
                Gizmos.DrawCube(PreviousNode.transform.position, new Vector3(1, 1, 1));
                Gizmos.DrawWireCube(PreviousNode.transform.position, new Vector3(1, 1, 1));
                Gizmos.DrawLine(transform.position + new Vector3(-0.1f, 0.1f, -0.1f), PreviousNode.transform.position + new Vector3(-0.1f, 0.1f, -0.1f));
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (SpawnPellet)
        {
            // The pellet is parented to this node, and each one adds 1 to DiscoverTotal, so the
            // total counts every node that spawned a pellet.
            GameObject Pellet = Instantiate(PathManager.Inst.PelletPrefab, this.transform);
            Pellet.name = "Pellet";
            LevelManager.Inst.DiscoverTotal += 1;
        }

        if (SafeNodeActive)
        {
            GameObject SafeNode;
            // Fling nodes get the fling icon, or nothing at all if PathManager has no fling
            // prefab; every other type gets the safe-node icon.
            if (NodeType == PathNodeTypes.Fling)
            {
                if (PathManager.Inst.FlingNodePrefab != null)
                {
                    // FlingNodeObject must be set before SetupFlingNode starts, since the
                    // coroutine reads it.
                    SafeNode = Instantiate(PathManager.Inst.FlingNodePrefab, this.transform);
                    SafeNode.name = "FlingNodeIcon";

                    // Set reference to the FlingObject
                    FlingNodeObject = SafeNode;

                    // The icon is centred on the node before its yaw is set from FlingDirection.
                    SafeNode.transform.localPosition = Vector3.zero;
                    // Icon yaw is in degrees: Up 0, Right 90, Down 180, Left 270, and a direction
                    // without a case keeps 0. For example, Left with a FlingAngle of 90 ends at
                    // 315.
                    int TurnDir = 0;
                    switch (FlingDirection)
                    {
                        case (PathManager.PathDirections.Up):
                            TurnDir = 0;
                            break;
                        case (PathManager.PathDirections.Down):
                            TurnDir = 180;
                            break;
                        case (PathManager.PathDirections.Left):
                            TurnDir = 270;
                            break;
                        case (PathManager.PathDirections.Right):
                            TurnDir = 90;
                            break;
                    }

                    // If the fling node is set to 90, it requires rotation
                    // from its start direction, so adding 45 works the best.
                    if (FlingAngle == 90f)
                    {
                        TurnDir += 45;
                    }

                    // Only the y angle is set, so the icon stays flat and just turns about the
                    // vertical.
                    SafeNode.transform.localEulerAngles = new Vector3(0f, TurnDir, 0f);

                    // Turn the camera zoom out off/on for the Fling Node icon.
                    if (ZoomOutCamera)
                    {
                        SafeNode.GetComponent<FlingNode>().ZoomOutCamera = ZoomOutCamera;
                    }

                    // FlingPower and ZoomOutCamera are set right away, while colour and rotation
                    // wait for the coroutine.
                    SafeNode.GetComponent<FlingNode>().FlingPower = FlingPower;

                    StartCoroutine("SetupFlingNode");
                }
            }
            else
            {
                SafeNode = Instantiate(PathManager.Inst.SafeNodePrefab, this.transform);
                SafeNode.name = "SafeNodeIcon";

                // Set reference to the SafeNodeObject
                SafeNodeObject = SafeNode;

                StartCoroutine("SetupSafeNode");
            }
        }
    }

    IEnumerator SetupSafeNode()
    {
        // Waits one frame after the icon is created, then polls each frame until it has a SafeNode
        // component; if it never gets one, the coroutine keeps waiting.
        yield return null;

        while (SafeNodeObject.GetComponent<SafeNode>() == null)
        {
            yield return null;
        }

        SafeNode safe = SafeNodeObject.GetComponent<SafeNode>();

        safe.ObjectColor = SafeNodeColor;
        // UpdateColor runs after ObjectColor is set, so the icon shows SafeNodeColor.
        safe.UpdateColor();
    }

    IEnumerator SetupFlingNode()
    {
        yield return null;

        // Same wait as SetupSafeNode, here for the FlingNode component.
        while (FlingNodeObject.GetComponent<FlingNode>() == null)
        {
            yield return null;
        }

        FlingNode fling = FlingNodeObject.GetComponent<FlingNode>();

        fling.ObjectColor = SafeNodeColor;
        fling.UpdateColor();
        // The icon gets half the fling angle; for example, 180 becomes 90.
        fling.RotationAngle = FlingAngle / 2;

        // When the fling node is set, it's actually OPPOSITE for direction/rotation
        fling.UpdateFlingIcon();
    }

    IEnumerator SetupLandingNode()
    {
        yield return null;
    }

    #endregion
}
