using System;

namespace GarnoNo.Economy
{
    /// <summary>
    /// Growth formulas of upgradeable values.
    /// </summary>
    public static class FormulaHelper
    {
        /// <summary>
        /// Exponential growth: baseValue * multiplier^level.
        /// </summary>
        public static double CalculateValue(double baseValue, double multiplier, int level)
        {
            return baseValue * Math.Pow(multiplier, level);
        }
    }
}
