using System;

namespace GarnoNo
{
    /// <summary>
    /// Marks a serialized field as shown but not editable in the inspector; it has no effect at
    /// run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
