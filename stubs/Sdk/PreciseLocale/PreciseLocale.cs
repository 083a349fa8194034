// Stand-in for the PreciseLocale plugin: the device region read from the system's region settings.
using System.Globalization;

public static class PreciseLocale
{
    /// <summary>Two-letter ISO region code of the system.</summary>
    public static string GetRegion()
    {
        return RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
}
