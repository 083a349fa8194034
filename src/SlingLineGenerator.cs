/*
 * Builds the sling band as a LineRenderer arc and rebuilds it whenever inspector values change.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlingLineGenerator : MonoBehaviour
{
  #region Component Caching

    private LineRenderer _line;

    private LineRenderer line { get { return _line ?? (_line = GetComponent<LineRenderer>()); } }

  #endregion

    public float xDistance = 1;
    public float yDistance = 1;

    public int pointCount = 10;

    private void OnValidate()
    {
        UpdateLine();
    }

    private void Start()
    {
    }
    
    void Update()
    {
    }

    public float GetLineWidth()
    {
        return line.startWidth;
    }

    void UpdateLine()
    {
        List<Vector3> positions = new List<Vector3>();

        for (int i = 0; i < pointCount; i++)
        {
            Vector3 position = new Vector3();

            float t = Mathf.InverseLerp(0, pointCount - 1, i);
            position.x = Mathf.Lerp(-xDistance, xDistance, t);

            // Points run evenly from -xDistance to xDistance and dip as a half sine. With 10
            // points the ends sit at y 0 and the middle points sit near -yDistance. A single point
            // gets t 0, so it lands at (-xDistance, 0).
            position.y = Mathf.Sin(Mathf.Lerp(0, Mathf.PI, t)) * -yDistance;

            positions.Add(position);
        }
    
        line.positionCount = positions.Count;
        line.SetPositions(positions.ToArray());
    }
}
