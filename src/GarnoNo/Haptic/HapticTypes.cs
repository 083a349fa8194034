namespace GarnoNo.Haptic
{
    /// <summary>
    /// Strengths of haptic feedback, from the lightest tick to the heaviest impact.
    /// </summary>
    public enum HapticTypes
    {
        Selection,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }
}
