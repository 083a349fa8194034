/*
 * Serializable holder pairing a float base value with a double multiplier.
 */
using System;

namespace GarnoNo.Economy
{
    [Serializable]
    public class EconomyDetail
    {
        public float BaseValue;
        public double Multiplier;
    }
}
