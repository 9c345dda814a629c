using UnityEngine;

/// <summary>
/// Base of the coloured level objects. ObjectColor and SecondaryColor index the level's colour
/// lists; LockColors makes the secondary mesh follow the main one.
/// </summary>
public class LevelObject : MonoBehaviour
{
    public int ObjectColor;
    public int SecondaryColor;
    public GameObject MeshObject;
    public GameObject SecondaryObject;
    public bool LockColors;
}
