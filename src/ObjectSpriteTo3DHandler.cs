/*
 * Copies the sprite renderer's colour onto the mesh at start and on each OnColorChange call.
 */
using GarnoNo;
using UnityEngine;


public class ObjectSpriteTo3DHandler : RGMonoBehaviour
{
    [SerializeField]
    MeshFilter meshFiler;
    void Start()
    {
        OnColorChange(spriteRenderer.color);
    }

    public void OnColorChange(Color color){
       meshFiler.ChangeMeshColor(color);
    }
}
