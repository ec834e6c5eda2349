#region Using directives

using SOLRELIO.Sys.Properties;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace SOLRELIO.Sys {
    /// <summary>
    /// Extensions pour les chaînes de caractères
    /// </summary>
    public static class StringEx {
        /// <summary>
        /// Retourne valeur spécifiée par la chaîne ou null si elle est vide
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string? NullIf(this string? s) {
            // An empty string also becomes null.
            if (string.IsNullOrEmpty(s)) return null;
            return s;
        }

        /// <summary>
        /// Retourne la valeur par spécifiée par la chaîne
        /// ou celle par défaut si la chaîne est vide
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string? GetValueOrDefault(this string? s, string? defaultValue = null) {
            if (string.IsNullOrEmpty(s)) return defaultValue;
            return s;
        }

        /// <summary>
        /// Retourne la valeur par spécifiée par la chaîne
        /// ou empty si la chaîne est vide
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetValueOrText(this string? s, string defaultValue = "") {
            if (string.IsNullOrEmpty(s)) return defaultValue;
            return s;
        }

        /// <summary>
        /// Retourne la valeur par spécifiée par la chaîne
        /// ou empty si la chaîne est vide
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string GetValueOrEmpty(this string? s) {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            return s;
        }

        /// <summary>
        /// Retourne la valeur spécifiée par la chaîne
        /// ou vide et enregistré en majuscule
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ToUpperOrEmpty(this string? s) {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            // Uppercasing uses the current culture.
            return s.ToUpper();
        }

        /// <summary>
        /// Retourne true si la chaîne de caractère n'a pas une valeur numérique nulle
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool ToBool(this string? s) {
            // Any text other than "0", including "" and "false", counts as true; only null and "0"
            // are false.
            return s != null && s != "0";
        }

        /// <summary>
        /// Retourne une valeur numérique ou null si elle n'est pas valide
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static decimal? ToDecimal(this string? s) {
            if (string.IsNullOrEmpty(s)) return null;
            // Unlike DecimalEx, parsing is culture-invariant: '.' is the decimal mark and ','
            // groups thousands.
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d)) return d;
            return null;
        }

        /// <summary>
        /// Retourne le nom de fichier 
        /// où les path-caractères sont remplacés par un caractère donné ('_' par défaut).
        /// </summary>
        /// <param name="s"></param>
        /// <param name="newChar"></param>
        /// <returns></returns>
        public static string ToFileName(this string s, char newChar = '_') {
            // These are the characters Windows forbids in file names; other invalid characters
            // pass through.
            char[] toRemove = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };
            return s.ReplaceChars(toRemove, newChar);
        }

        /// <summary>
        /// Retourne le nom de fichier 
        /// où les path-caractères sont remplacés par un caractère donné ('_' par défaut).
        /// </summary>
        /// <param name="s"></param>
        /// <param name="newChar"></param>
        /// <returns></returns>
        public static string ToFileName(this string s, string extension, char newChar = '_') {
            // A dot is added only when the extension lacks one: "pdf" and ".pdf" both give
            // "name.pdf".
            return s.ToFileName(newChar) + (extension.StartsWith('.') ? string.Empty : ".") + extension;
        }

        /// <summary>
        /// Remplace une liste de caractères par un autre
        /// </summary>
        /// <param name="s"></param>
        /// <param name="oldChars"></param>
        /// <param name="newChar"></param>
        /// <returns></returns>
        public static string ReplaceChars(this string s, char[] oldChars, char newChar) {
            // An empty input gives an empty string.
            if (string.IsNullOrEmpty(s)) return string.Empty;
            // Splitting and joining swaps each listed character for newChar one for one, so the
            // length never changes.
            string[] names = s.Split(oldChars);
            return string.Join(newChar, names);
        }

        /// <summary>
        /// Retourne 2 lettres significatives du nom.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string TwoLettersCode(this string s){
            // Elimine les noms vides
            if (string.IsNullOrEmpty(s)) return string.Empty;
            // Trimming comes first, so the length checks see the trimmed, uppercased text.
            s = s.Trim().ToUpper();
            // Les noms trop courts
            if (s.Length <= 2) return s;
            // Au moins - 1er lettre de chaque mot
            string[] names = s.Split(' ', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
            // Le nom d'un seul mot
            if (names.Length <= 1) return s[..2];
            // Les 1ère lettres des mots
            return $"{names[0][0]}{names[1][0]}";
        }

        /// <summary>
        /// Retourne true si la chaîne correspond à un motif défini par '*' comme method wildcard
        /// </summary>
        /// <remarks>
        /// Ref: https://stackoverflow.com/questions/30299671/matching-strings-with-wildcard
        /// </remarks>
        /// <param name="s"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        public static bool Like(this string s, string pattern) {
            // A blank pattern matches any string.
            if (string.IsNullOrWhiteSpace(pattern)) {
                return true;
            }
            // 1. remplace les '*' avec '~';
            // 2. Regex escape - remplace tous les caractères spéciaux
            // 3. remplace '~' avec '.*'
            // 4. Ajout anchors
            string regexPattern = "^" + Regex.Escape(pattern.Replace("*", "~")).Replace("~", ".*") + "$";
            // The match is case-sensitive and anchored, so "ab*" matches "abc" but not "xabc".
            return Regex.IsMatch(s, regexPattern);
        }

        /// <summary>
        /// Retourne les caractères limités à une certaine taille de texte
        /// </summary>
        /// <param name="s"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string Truncate(this string s, int length) {
            // Text that is blank or no longer than the limit comes back as is.
            if (string.IsNullOrWhiteSpace(s) || s.Length < length) return s;
            return s.Substring(0, length);
        }

        /// <summary>
        /// Remove all characters considered as marked by <paramref name="value"/>.
        /// </summary>
        /// <remarks>
        /// https://learn.microsoft.com/en-us/dotnet/standard/base-types/how-to-strip-accents-and-other-marks
        /// https://stackoverflow.com/questions/249087/how-do-i-remove-diacritics-accents-from-a-string-in-net?rq=2
        /// </remarks>
        /// <param name="value">The <see cref="string"/> that is going to be purged.</param>
        /// <returns>A new <see cref="string"/> with all it's markers removed.</returns>
        public static string RemoveDiacritics(string value) {
            // Throws when the value is null.
            ArgumentNullException.ThrowIfNull(value, nameof(value));

            // FormD splits accented letters into a base letter and combining marks, and the marks
            // are then dropped: "é" gives "e".
            string normalizedString = value.Normalize(NormalizationForm.FormD);
            int normalizedStringLength = normalizedString.Length;
            StringBuilder stringBuilder = new StringBuilder();

            for (var i = 0; i < normalizedStringLength; i++) {
                var c = normalizedString[i];
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) !=
                    System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            // Recomposes what is left so the result is back in the usual composed form.
            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Remplace les caractères spéciaux ²³&|@"#'(^§!{})-_[]$*ù%µ£~ par le caractère spécifié
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string ReplaceSymbols(this string s, char value) {
            return new string(s.Select(c => c.ReplaceSymbolChar(value)).ToArray());
        }

        /// <summary>
        /// Retourne le caractère fourni ou la valeur speciée si caractère spécial
        /// 
        /// </summary>
        /// <returns></returns>
        public static char ReplaceSymbolChar(this char c, char value){
            // Any listed symbol, including '-', '_' and 'ù', is replaced.
            if ("²³&|@\"#'(^§!{})-_[]$*ù%µ£~".Contains(c))
                return value;
            return c;
        }

        /// <summary>
        /// Si le premeir mot commencent par une voyelle ou non pour les d'articles 's'.
        /// </summary>
        /// <returns></returns>
        public static bool StartsWithVowel(this string s) {
            if (string.IsNullOrEmpty(s)) return false;
            // Only the first character is tested, lowercased, against a list of accented vowels;
            // 'y' and 'h' do not count.
            return "aàâäeéèêioôöuûü".Contains(s.ToLower()[0]);
        }

    }

}
