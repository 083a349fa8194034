namespace GarnoNo
{
    /// <summary>
    /// Fixed values shared by the game.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Suffixes for powers of 1000, thousands first.
        /// </summary>
        public static readonly string[] CURRENCY_ABBREVATIONS = { "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };
    }
}
