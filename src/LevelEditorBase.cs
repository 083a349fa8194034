/*
 * Holds level-authoring data: the region corners and textures, the level handler, and parents for
 * obstacles and targets. It also keeps lists of saved and placed objects, plus item-count limits
 * and prefabs for auto generation. It has no behaviour of its own.
 */
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;


public class LevelEditorBase : RGMonoBehaviour
{
    public Vector3 TopLeft;
    public Vector3 BottomRight;
    public Texture2D TextureToLoad;
    public Texture2D TextureMap;

    public BoxCollider2D BaseCollider;

    public LevelHandler LevelHandler;

    public Transform ObstaclesParent;
    public Transform TargetsParent;

    public List<GameObject> SavedItems = new List<GameObject>();

    [HideInInspector]
    public GameObject LastSelectedItem;

    public List<GameObject> PlacedColliders = new List<GameObject>();

    #region Auto Generate

    [Space]
    [Header("Auto Generation")]
    [Range(2, 10)]
    public int MinItemCount = 2;

    [Range(5, 30)]
    public int MaxItemCount = 10;

    public List<GameObject> AutoGenerateItems = new List<GameObject>();

    #endregion
}
