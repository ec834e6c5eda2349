namespace SOLRELIO.Sys
{
    /// <summary>
    /// Sexe
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Order gives Male 0, Female 1, Neutral 2, which stored numeric values depend on.
        /// </summary>
        Male,
        Female,
        Neutral
    }
}
