/*
 * Describes one level section: its type, the side it is entered and left from, its path nodes and
 * a hunter spawn node. An editor button collects the child path nodes into PathList. Start appends
 * that list to the shared list on PathManager. Outside play mode the editor draws the spawn node
 * as a box.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class LevelSection : MonoBehaviour
{
    #region Variables
    public SectionTypes Type;
    public EndLocations EnterLocation;
    public EndLocations ExitLocation;
    public float OffsetDistance = 10.0f;

    public PathController PathStart;
    public PathController PathEnd;
    public PathController HunterSpawnNode;

    public List<PathController> PathList = new List<PathController>();
    public bool isBeingUsed;

    public enum SectionTypes
    {
        Common,
        Special,
        Star,
        Start,
        End
    }

    /// <summary>
    /// Middle is zero with Left at -1 and Right at +1, so the side can be read as a signed value.
    /// </summary>
    public enum EndLocations
    {
        Left = -1,
        Middle = 0,
        Right = 1
    }
    #endregion

    #region Functions
    /// <summary>
    /// Rebuilds PathList from every active PathController under this object (inactive ones are
    /// skipped), so rerun it after adding or removing nodes.
    /// </summary>
    [Sirenix.OdinInspector.ButtonAttribute]
    private void UpdatePathList()
    {
        PathController[] children = GetComponentsInChildren<PathController>();

        // Clearing first keeps repeated button presses from duplicating nodes.
        PathList.Clear();
        foreach (PathController child in children)
        {
            PathList.Add(child);
        }
    }

    public void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            if (HunterSpawnNode != null)
            {
                Gizmos.color = Color.black;
                Gizmos.DrawCube(HunterSpawnNode.transform.position, new Vector3(1.7f, 0.5f, 1.7f));
                Gizmos.color = new Color(0.3f, 0, 0.9f);
                Gizmos.DrawWireCube(HunterSpawnNode.transform.position, new Vector3(1.7f, 0.5f, 1.7f));
            }
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        if (PathManager.Inst != null)
        {
            // This appends rather than replaces, so PathManager's list grows with each section
            // that starts. Nodes added since PathList was last rebuilt are not included.
            PathManager.Inst.PathList.AddRange(PathList);
        }
        else
        {
            Debug.Log("No PathManager was found.");
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }
    #endregion
}
