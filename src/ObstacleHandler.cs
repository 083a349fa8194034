/*
 * On Awake, records the obstacle's scale, position and body type, and tints the optional child
 * mesh with the level's bar colour. RevertBack restores the scale and the recorded body type.
 */
using GarnoNo;
using UnityEngine;

public class ObstacleHandler : BaseItemHandler
{
    RigidbodyType2D initialBodyType;

    [SerializeField] MeshFilter childMesh;

    void Awake(){
        
        if(rigidbody2d!= null){
            initialBodyType = rigidbody2d.bodyType;
            // The body stays kinematic until RevertBack restores the recorded type.
            rigidbody2d.bodyType = RigidbodyType2D.Kinematic;
        }
        
        
        InitialScale = transform.localScale;
        InitialPos = transform.localPosition;

        if(childMesh == null) return;

        childMesh.ChangeMeshColor(LevelColorManager.Instance.GetBarColor());
        
    }

    public void RevertBack()
    {
        transform.localScale = InitialScale;
        if (rigidbody2d != null)
        {
            rigidbody2d.bodyType = initialBodyType;
        }
    }
}
