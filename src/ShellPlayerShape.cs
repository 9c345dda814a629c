/*
 * Serializable record that ties one player shape to its shop cost label, owned marker, selection
 * image and model.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class ShellPlayerShape {
    public PlayerManager.PlayerShapes Shape;
    public TMP_Text CostText;
    public GameObject OwnedParentObject;
    public UnityEngine.UI.Image SelectedImage;
    public PlayerShape PlayerShapeObject;
}
