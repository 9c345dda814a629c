using UnityEngine;

/// <summary>
/// One of the player's shapes: its meshes and effects, swapped in by PlayerManager.SetPlayerShape.
/// </summary>
public class PlayerShape : MonoBehaviour
{
    public PlayerManager.PlayerShapes Shape;
    public GameObject PlayerMesh;
    public MeshRenderer PlayerBaseMesh;
    public MeshRenderer[] PlayerColorMeshes;
    public MeshRenderer[] AddColorMeshes;
    public ParticleSystem PlayerTrailFX;
    public ParticleSystem PlayerGlowFX;
}
