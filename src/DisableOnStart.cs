/*
 * Switches its own GameObject off when Start runs.
 */
using UnityEngine;
using DG.Tweening;
using GarnoNo;

public class DisableOnStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
