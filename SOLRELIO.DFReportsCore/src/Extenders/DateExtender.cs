using System.Globalization;
using SOLRELIO.DFReportsCore.Properties;

namespace SOLRELIO.DFReportsCore.Extenders;

/// <summary>
/// Prolonge le type <see cref="DateTime"/>.
/// </summary>
public static class DateExtender
{
    /// <summary>
    ///     Convertit la représentation invariante sous forme de chaîne spécifiée en sa date et heure équivalente.
    /// </summary>
    /// <param name="s">La chaîne contenant la date et l'heure en format invariant à convertir. Format AAAA-MM-JJ.</param>
    /// <exception cref="System.FormatException">
    /// La chaîne qui est passée à l'opération de conversion ne peut pas être analysée comme un type <see cref="System.DateTime"/>.
    /// </exception>
    public static DateTime ParseInvariant(string s)
    {
        // Null or empty gives DateTime.MinValue, not an exception.
        if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
        // The invariant culture accepts more than AAAA-MM-JJ, and any time part is kept.
        if (!DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            throw new FormatException(string.Format(Resources.ErrFormatDate, s));
        return date;
    }

    /// <summary>
    ///     Convertit la valeur de ce date et heure actuel en sa représentation sous forme de chaîne équivalente.
    /// </summary>
    public static string Format(this DateTime value, string format)
    {
        try
        {
            // Uses the current culture, so the same format string can give different text on
            // another machine.
            return value.ToString(format);
        }
        catch (Exception)
        {
            // An invalid format string is reported with its own text; the original exception is
            // not kept.
            throw new FormatException(string.Format(Resources.ErrFormatStringDate, format));
        }
    }

    /// <summary>
    ///     Convertit la valeur de ce date et heure actuel en sa représentation invariante sous forme de chaîne équivalente.
    /// </summary>
    public static string FormatInvariant(this DateTime value)
    {
        // Format AAAA-MM-JJ
        return value.ToString("yyyy-MM-dd");
    }
}
