/*
 * Target item that records its starting scale and position in Awake, tints its child mesh with the
 * sprite color, and exposes hit and drop callbacks. SetColor applies a new level color except on
 * boss levels, and Intervened is an empty virtual hook.
 */
using UnityEngine;
using GarnoNo;
using UnityEngine.Events;

public class TargetHandler : BaseItemHandler
{
    public ObjectTargetType Type;

    public UnityAction<TargetHandler> OnTargetHit;
    public UnityAction<TargetHandler> OnTargetDrop;

    /// <summary>
    /// The target counts as stuck when its vertical speed is below 1 in either direction.
    /// </summary>
    public bool IsStuck => Mathf.Abs(rigidbody2d.velocity.y) < 1;
    public bool IsSleeping = true;

    [SerializeField] protected MeshFilter childMesh;

    protected void Awake()
    {
        InitialScale = transform.localScale;
        InitialPos = transform.localPosition;
        childMesh.ChangeMeshColor(spriteRenderer.color);
    }

    public void SetColor()
    {
        // With LevelsPerBoss 4, level index 4 gives (4+1) % 5 == 0, so every fifth level is
        // treated as a boss level and keeps its color.
        if ((UserDataManager.Instance.CurrentLevel + 1) % (SettingsManager.Settings.LevelsPerBoss + 1) == 0)
            return;
      
        childMesh.ChangeMeshColor(LevelColorManager.Instance.GetNewTargetColor());
    }
        
    public virtual void Intervened()
    {

    }
}
