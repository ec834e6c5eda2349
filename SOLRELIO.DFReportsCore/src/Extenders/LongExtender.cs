using System.Globalization;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Extenders;

/// <summary>
/// Prolonge le type <see cref="long"/>.
/// </summary>
public static class LongExtender
{
    /// <summary>
    ///     Convertit la représentation invariante sous forme de chaîne spécifiée en sa valeur <see cref="long"/>  équivalente.
    /// </summary>
    /// <param name="s">La chaîne contenant le nombre à convertir.</param>
    /// <exception cref="System.FormatException">
    /// La chaîne qui est passée à l'opération de conversion ne peut pas être analysée comme un type <see cref="System.Int64"/>.
    /// </exception>
    public static long ParseInvariant(string s)
    {
        // Null or empty gives 0.
        if (string.IsNullOrEmpty(s)) return 0;
        // Surrounding spaces, a sign and ',' are accepted. A decimal point, or a value outside the
        // long range, makes parsing fail and throws FormatException.
        if (!long.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var num))
            throw new FormatException(string.Format(Resources.ErrFormatNum, s));
        return num;
    }


    /// <summary>
    ///     Convertit la valeur de ce long actuel en sa représentation sous forme de chaîne équivalente.
    /// </summary>
    public static string Format(this long value, string format)
    {
        try
        {
            // Current culture; an invalid format string ends up as the FormatException below.
            return value.ToString(format);
        }
        catch (Exception)
        {
            // Only the format string goes into the message; the original exception is dropped.
            throw new FormatException(string.Format(Resources.ErrFormatStringNum, format));
        }
    }

    /// <summary>
    ///     Convertit la valeur de ce long actuel en sa représentation invariante sous forme de chaîne équivalente.
    /// </summary>
    public static string FormatInvariant(this long value)
    {
        // Invariant digits with no group separators.
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
