using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Extenders;

public static class BoolExtender
{
    /// <summary>
    ///     Convertit la représentation sous forme de chaîne spécifiée en sa valeur booléenne équivalente.
    /// </summary>
    /// <param name="s">La chaîne contenant le booléen à convertir au format 0, 1 ou true, false.</param>
    /// <exception cref="System.FormatException">
    /// La chaîne qui est passée à l'opération de conversion ne peut pas être analysée comme un type <see cref="System.Boolean"/>.
    /// </exception>
    public static bool ParseInvariant(string s)
    {
        // Null or empty reads as false instead of throwing.
        if (string.IsNullOrEmpty(s)) return false;
        // Case and surrounding spaces are ignored, so " TRUE " gives true. Any other text, such as
        // "yes" or "2", throws FormatException.
        return s.ToLower().Trim() switch
        {
            "0" or "false" => false,
            "1" or "true" => true,
            _ => throw new FormatException(string.Format(Resources.ErrFormatBool, s))
        };
    }

    /// <summary>
    ///     Convertit la valeur de ce booléen actuel en sa représentation sous forme de chaîne équivalente.
    /// </summary>
    public static string Format(this bool value)
    {
        // Display text "Oui"/"Non". The "0"/"1" form of FormatInvariant is the one ParseInvariant
        // accepts.
        if(!value) return "Non";
        return "Oui";
    }

    /// <summary>
    ///     Convertit la valeur de ce booléen actuel en sa représentation invariante sous forme de chaîne équivalente.
    /// </summary>
    public static string FormatInvariant(this bool value)
    {
        if (!value) return "0";
        return "1";
    }
}
