/*
 * Shows the predicted aim path as a row of pooled dot sprites and tints them by whether the aim is
 * hitting. Start builds the pool. HandleAim places the dots along each new path and keeps its
 * points and radius for the editor gizmos. The IsHitting setter recolours every dot only when the
 * value changes. ColorAlphaUpdate fades the aim line through its material.
 */
using GarnoNo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AimLineHandler : RGMonoBehaviour
{
    [SerializeField]
    private int aimBallCount = 10;

    [SerializeField]
    private SpriteRenderer aimBallTemplate;

    [SerializeField]
    private SpriteRenderer[] aimBalls;

    [SerializeField]
    private Material aimLineMat;

    /// <summary>
    /// Starts true so that the IsHitting = false in Start counts as a change and gives the fresh
    /// dots the non-hitting colour.
    /// </summary>
    private bool prevIsHitting = true;

    private bool isHitting;

    private List<Vector3> aimPoints;

    private Color hittingColor => LevelColorManager.Instance.GetAimDotLightedColor();
    private Color nonHittingColor => LevelColorManager.Instance.GetAimDotColor();



    private float ballRadius = 1f;

    public bool IsHitting
    {
        get => isHitting;
        set
        {
            isHitting = value;

            if(prevIsHitting != value)
            {
                HitColorUpdate(isHitting ? hittingColor : nonHittingColor);
                prevIsHitting = value;
            }
        }
    }

    void OnDrawGizmos()
    {
        if(aimPoints != null)
        {
            Color col = Gizmos.color;
        
            Gizmos.color = Color.yellow;

            foreach(Vector3 point in aimPoints)
            {
                Gizmos.DrawWireSphere(point, ballRadius);
            }

            Gizmos.color = col;
        }

    }

    private void Start()
    {
        // Replaces any assigned array with aimBallCount fresh, inactive copies of the template,
        // parented to this object.
        aimBalls = new SpriteRenderer[aimBallCount];

        for (int i = 0; i < aimBallCount; i++)
        {
            SpriteRenderer aimBall = Instantiate(aimBallTemplate);
            aimBall.name = $"AimBall{i + 1}";
            aimBall.transform.SetParent(transform, false);
            aimBalls[i] = aimBall;
            aimBall.gameObject.SetActive(false);
        }

        IsHitting = false;
    }

    public void HandleAim(IEnumerable<AimPathPoint> path, float ballRadius)
    {
        for (int i = 0; i < aimBalls.Length; i++)
        {
            SpriteRenderer aimBall = aimBalls[i];

            // Points past the pool size are dropped, and the first three dots are positioned but
            // kept hidden.
            if (i < path.Count())
            {
                AimPathPoint p = path.ElementAt(i);

                aimBall.transform.position = p;
                aimBall.gameObject.SetActive(i > 2);
            }
            else
            {
                aimBall.gameObject.SetActive(false);
            }
        }

        aimPoints = path.Select(o => o.pos).ToList();

        this.ballRadius = ballRadius;
    }

    private void HitColorUpdate(Color col)
    {
        foreach(SpriteRenderer aimBall in aimBalls)
        {
            aimBall.color = col;
        }
    }

    public void ColorAlphaUpdate(float a)
    {
        // Only the alpha component of the shader vector changes, and the change shows on
        // everything that uses this material.
        Vector4 col = aimLineMat.GetVector("_HSVAAdjust");
        col.w = a;

        aimLineMat.SetVector("_HSVAAdjust", col);
    }
}
