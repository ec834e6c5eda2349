using System.Globalization;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Extenders;

/// <summary>
/// Prolonge le type <see cref="int"/>.
/// </summary>
public static class IntExtender
{
    /// <summary>
    ///     Convertit la représentation invariante sous forme de chaîne spécifiée en sa valeur <see cref="int"/>  équivalente.
    /// </summary>
    /// <param name="s">La chaîne contenant le nombre à convertir.</param>
    /// <exception cref="System.FormatException">
    /// La chaîne qui est passée à l'opération de conversion ne peut pas être analysée comme un type <see cref="System.Int32"/>.
    /// </exception>
    public static int ParseInvariant(string s)
    {
        // Null or empty gives 0.
        if (string.IsNullOrEmpty(s)) return 0;
        // Unlike the double version, surrounding spaces are allowed but a decimal point is not: "
        // -1,234 " gives -1234, while "12.0" throws. A value outside the int range also throws
        // FormatException.
        if (!int.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var num))
            throw new FormatException(string.Format(Resources.ErrFormatNum, s));
        return num;
    }


    /// <summary>
    ///     Convertit la valeur de ce entier actuel en sa représentation sous forme de chaîne équivalente.
    /// </summary>
    public static string Format(this int value, string format)
    {
        try
        {
            // Current culture; an invalid format string ends up as the FormatException below.
            return value.ToString(format);
        }
        catch (Exception)
        {
            throw new FormatException(string.Format(Resources.ErrFormatStringNum, format));
        }
    }

    /// <summary>
    ///     Convertit la valeur de ce entier actuel en sa représentation invariante sous forme de chaîne équivalente.
    /// </summary>
    public static string FormatInvariant(this int value)
    {
        // Invariant digits with no group separators.
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
