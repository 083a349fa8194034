/*
 * Tweens a mesh's color to a fixed tint when StartColorFade is called, then, once this object's
 * transform drops below a random height, tweens it back to the color the mesh had before. Update
 * does nothing until StartColorFade has run.
 */
using UnityEngine;
using DG.Tweening;
using GarnoNo;

/// Change color of a cube to targetColor
public class ColorFade : RGMonoBehaviour
{
    private MeshFilter childMesh;

    [SerializeField] private Color colorToFade = Color.white;

    [SerializeField] private bool hasLerp = true;

    private bool hasStartedFading;
    private bool isFading;
    private float yLimit;
    
    public void StartColorFade(MeshFilter meshToChange)
    {
        childMesh = meshToChange;
        // Records the mesh's current color, overwriting the serialized value, so the later fade
        // restores it.
        colorToFade = HandleDOGetter();
        DOTween.To(HandleDOGetter, HandleDOSetter, 0xF6EDDCFF.ToColor(), 0.25f).SetEase(Ease.OutSine);
        hasStartedFading = true;

        yLimit = Random.Range(-1.75f, -2.75f);
    }

    private void Update()
    {
        if (transform.position.y < yLimit && hasStartedFading && !isFading)
        {
            // isFading lets this return tween start only once, with a duration drawn between 0.1
            // and 0.2 seconds.
            DOTween.To(HandleDOGetter, HandleDOSetter, colorToFade, Random.Range(0.1f, 0.2f))
                .SetEase(Ease.OutSine);
            isFading = true;
        }
    }
    private void HandleDOSetter(Color color)
    {
        if (childMesh is null) return;
        childMesh.ChangeMeshColor(color);
    }

    private Color HandleDOGetter()
    {
        return childMesh ? childMesh.GetMeshColor() : Color.white;
    }
}
