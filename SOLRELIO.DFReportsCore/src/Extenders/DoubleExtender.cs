using System.Globalization;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Extenders;

/// <summary>
/// Prolonge le type <see cref="double"/>.
/// </summary>
public static class DoubleExtender
{
    /// <summary>
    ///     Convertit la représentation invariante sous forme de chaîne spécifiée en sa valeur <see cref="double"/>  équivalente.
    /// </summary>
    /// <param name="s">La chaîne contenant le nombre à convertir. Format avec séparateur de millier ',' et décimal '.'.</param>
    /// <exception cref="System.FormatException">
    /// La chaîne qui est passée à l'opération de conversion ne peut pas être analysée comme un type <see cref="System.Double"/>.
    /// </exception>
    public static double ParseInvariant(string s)
    {
        // Null or empty gives 0.
        if (string.IsNullOrEmpty(s)) return 0;
        // Only a sign, '.' and ',' are allowed. "-1,234.5" gives -1234.5; leading or trailing
        // spaces, or an exponent such as "1e3", make parsing fail.
        if (!double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var num))
            throw new FormatException(string.Format(Resources.ErrFormatNum, s));
        return num;
    }

    /// <summary>
    ///     Convertit la valeur de ce nombre actuel en sa représentation sous forme de chaîne équivalente.
    /// </summary>
    public static string Format(this double value, string format)
    {
        try
        {
            // Current culture, so the decimal separator follows the machine settings.
            return value.ToString(format);
        }
        catch (Exception)
        {
            // Only the format string goes into the message; the original exception is dropped.
            throw new FormatException(string.Format(Resources.ErrFormatStringNum, format));
        }
    }

    /// <summary>
    ///     Convertit la valeur de ce nombre actuel en sa représentation invariante sous forme de chaîne équivalente. Séparateur décimal '.'.
    /// </summary>
    public static string FormatInvariant(this double value)
    {
        // Always '.' as the decimal separator, with no group separators.
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
