/*
 * Base for market items; IsUnlocked is false unless a subclass overrides it.
 */
using UnityEngine;

public abstract class UnlockableDetails : ScriptableObject
{
    public virtual bool IsUnlocked { get; private set; }
}
